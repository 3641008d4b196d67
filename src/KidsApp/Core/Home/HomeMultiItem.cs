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
            // Once every item has succeeded, a further interaction does nothing, as a done item's.
            if(curItemIndex < items.Length && items[curItemIndex].Interact(player))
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
