/*
 * Shows one selectable slot per colour variety of a cloth and reports the index of the picked slot
 * through onColorPicked.
 */
using static KidsApp.Core.ClothStore.Regal;
using Sh.Tools;
using System;
using UnityEngine;

namespace KidsApp.Core.ClothStore
{
    public class ColorPicker : MonoBehaviour
    {
        // Editor Settings
        public Sprite defaultIcon;
        public Selectable[] slots;

        // Events
        public event Action<int> onColorPicked;

        
        void Start()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                // The loop index is copied so each listener captures its own value instead of the
                // shared loop variable.
                int colorIndex = i;
                slots[i].onSelected.AddListener(() => OnColorPicked(colorIndex));
            }
        }


        void Update()
        {
            
        }

        public void OnColorPicked(int colorIndex)
        {
            onColorPicked?.Invoke(colorIndex);
        }

        public void UpdatePalette(ClothEntity cloth)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                var slot = slots[i];
                if(i < cloth.varieties.Length)
                {
                    var variety = cloth.varieties[i];
                    // A variety with no icon sprite shows defaultIcon with its own tint and
                    // highlight. Slots beyond the variety count are hidden; for example, three
                    // varieties and five slots leave slots 3 and 4 hidden.
                    slot.Assign(variety.iconSprite ? variety.iconSprite : defaultIcon, variety.iconTint, variety.iconHighlight);
                    slot.gameObject.SetActive(true);
                }
                else
                {
                    slot.gameObject.SetActive(false);
                }
            }
        }
    }
}
