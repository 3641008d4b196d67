/*
 * Shows one cloth variety's worn sprite, tint and highlight on a single body part. Wear puts on
 * any cloth, reveals the part and raises onWore. ChangeVariety only swaps between varieties of the
 * cloth already worn.
 */
using UnityEngine;
using Sh.Tools;
using static KidsApp.Core.ClothStore.Regal;

namespace KidsApp.Core.ClothStore
{
    public class BodyPart : Selectable
    {
        // Editor Settings
        public string partName;

        // Properties
        public VarietyMarker currentClothVariety { get; private set; }

        // Events
        public event System.Action<BodyPart> onWore;


        protected override void Start()
        {
            base.Start();
            // The part stays hidden until Wear activates it.
            gameObject.SetActive(false);
        }

        public void Wear(VarietyMarker clothVariety)
        {
            currentClothVariety = clothVariety;
            var clothVarietyDescr = clothVariety.cloth.varieties[clothVariety.varietyIdx];
            Assign(clothVarietyDescr.wornSprite, clothVarietyDescr.wornTint, clothVarietyDescr.wornHighlight);
            gameObject.SetActive(true);
            onWore?.Invoke(this);
        }

        public bool ChangeVariety(VarietyMarker clothVariety)
        {
            // Returns false when nothing is worn yet or when the variety belongs to a different
            // cloth, so this path never puts on new clothing and never raises onWore.
            if (currentClothVariety == null)
                return false;

            if (currentClothVariety.cloth != clothVariety.cloth)
                return false;

            currentClothVariety = clothVariety;
            var clothVarietyDescr = clothVariety.cloth.varieties[clothVariety.varietyIdx];
            Assign(clothVarietyDescr.wornSprite, clothVarietyDescr.wornTint, clothVarietyDescr.wornHighlight);
            return true;
        }
    }
}
