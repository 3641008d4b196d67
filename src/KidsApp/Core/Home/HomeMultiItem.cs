using UnityEngine;

namespace KidsApp.Core.Home
{
    /// <summary>
    /// Passes interactions to its items one at a time; each success moves on to the next item.
    /// </summary>
    public class HomeMultiItem : HomeItem
    {
        public HomeItem[] items;

        int curItemIndex;

        public override bool Interact(HomePlayer player)
        {
            // Calling again after every item has succeeded indexes past the array end.
            if(items[curItemIndex].Interact(player))
            {
                curItemIndex++;
                if(curItemIndex == items.Length)
                {
                    Blink(false);
                }

                return true;
            }

            return false;
        }
    }
}
