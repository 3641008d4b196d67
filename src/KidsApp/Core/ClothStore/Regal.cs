/*
 * Lets the player browse, preview, recolor and wear a set of clothes on one body part. Clicking a
 * cloth's sideview fills the preview, shows the color picker, and makes this instance the static
 * focus. Clicking the preview animates the chosen variety onto the target, then asks the target to
 * wear it. Clicking the target reopens the preview on the worn cloth, so later color picks also
 * recolor what is worn. Start must run before any of these handlers, because it creates both
 * markers.
 */
using KidsApp.Core.Transitions;
using Sh.Tools;
using System;
using UnityEngine;

namespace KidsApp.Core.ClothStore
{
    public class Regal : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance, so only one holds focus at a time.
        /// </summary>
        private static Regal _focused;
        public static Regal focused
        {
            get { return _focused; }
            private set
            {
                // Focus callbacks run only on a real change. Unity's bool conversion skips a null
                // or destroyed old or new instance.
                if (_focused != value)
                {
                    if (_focused) _focused.OnFocusOut();
                    _focused = value;
                    if (_focused) _focused.OnFocusIn();
                }
            }
        }

        [Serializable]
        public class ClothEntity
        {
            /// <summary>
            /// Each variety holds a sprite, tint and highlight for the preview, the worn look and
            /// the icon. OnColorPicked uses the picker's color index directly as an index into
            /// varieties.
            /// </summary>
            [Serializable]
            public struct VarietyDescriptor
            {
                public Sprite previewSprite;
                public Color previewTint;
                public Color previewHighlight;
                public Sprite wornSprite;
                public Color wornTint;
                public Color wornHighlight;
                public Sprite iconSprite;
                public Color iconTint;
                public Color iconHighlight;
            }

            public string name;
            public Selectable sideview;
            public string properLocation;
            public bool isChador;
            public VarietyDescriptor[] varieties;
        }

        /// <summary>
        /// Pairs a cloth with an index into its varieties. Assign copies both fields and does not
        /// share the source object.
        /// </summary>
        public class VarietyMarker
        {
            public ClothEntity cloth;
            public int varietyIdx;

            public void Assign(VarietyMarker marker)
            {
                cloth = marker.cloth;
                varietyIdx = marker.varietyIdx;
            }
        }

        public ClothEntity[] clothes;
        public Selectable preview;
        public BodyPart target;
        public ColorPicker colorPicker;
        /// <summary>
        /// When true, losing focus to another instance hides this one's picker and preview.
        /// </summary>
        public bool previewOnlyIfFocused = true;
        /// <summary>
        /// When true, preview clicks are ignored while the target already has a variety.
        /// </summary>
        public bool wearOnlyOnce = true;

        /// <summary>
        /// selPrev is what the preview shows. selWorn is the last marker handed to the target.
        /// </summary>
        public VarietyMarker selPrev { get; set; }
        public VarietyMarker selWorn { get; private set; }
        /// <summary>
        /// Set to target only after a target click; only then do color picks also change what is
        /// worn.
        /// </summary>
        private Selectable curColorable;

        public FadeTransition wearingTransition;

        void Start()
        {
            selPrev = new VarietyMarker();
            selWorn = new VarietyMarker();

            for(int i = 0; i < clothes.Length; i++)
            {
                // Copies the loop variable so each listener captures its own index rather than the
                // final value of i.
                int clothIndex = i;
                clothes[i].sideview.onSelected.AddListener(() => OnSideviewSelected(clothIndex));
            }

            preview.onSelected.AddListener(OnPreviewSelected);
            target.onSelected.AddListener(OnTargetSelected);
            colorPicker.onColorPicked += OnColorPicked;

            colorPicker.gameObject.SetActive(false);
            preview.gameObject.SetActive(false);
        }

        void Update()
        {
        }

        private void OnFocusIn()
        {
        }

        private void OnFocusOut()
        {
            if (previewOnlyIfFocused)
            {
                colorPicker.gameObject.SetActive(false);
                preview.gameObject.SetActive(false);
            }
        }

        private void OnSideviewSelected(int clothIndex)
        {
            // An isChador cloth is refused, before any UI opens or focus changes, while any of the
            // current player's other body parts has no variety.
            if (clothes[clothIndex].isChador)
            {
                var playerBodyParts = ClothStoreManager.current.curPlayer.bodyParts;
                foreach(var playerBodyPart in playerBodyParts)
                {
                    if (playerBodyPart != target)
                    {
                        if (playerBodyPart.currentClothVariety == null)
                            return; // refuse if any other body part is empty
                    }
                }
            }

            curColorable = null;
            selPrev.cloth = clothes[clothIndex];
            // A sideview selection always starts at the first variety.
            selPrev.varietyIdx = 0;

            UpdatePreview();
            colorPicker.gameObject.SetActive(true);
            preview.gameObject.SetActive(true);
            focused = this;
        }

        private void UpdatePreview()
        {
            // varieties must be non-empty and varietyIdx in range, or the indexing throws.
            ClothEntity.VarietyDescriptor varietyDescr = selPrev.cloth.varieties[selPrev.varietyIdx];

            preview.Assign(
                varietyDescr.previewSprite,
                varietyDescr.previewTint,
                varietyDescr.previewHighlight);

            colorPicker.UpdatePalette(selPrev.cloth);
        }

        private void OnPreviewSelected()
        {
            if (wearOnlyOnce)
            {
                if (target.currentClothVariety != null)
                {
                    return;
                }
            }

            // The callback may veto wearing; on false the preview and picker stay open and nothing
            // changes.
            if (preWearingCallback != null)
            {
                if (!preWearingCallback(selPrev))
                {
                    return;
                }
            }

            // Copied into the separate selWorn instance, so a later sideview click that rewrites
            // selPrev leaves the worn marker alone.
            selWorn.Assign(selPrev);
            ClothEntity.VarietyDescriptor varietyDescr = selWorn.cloth.varieties[selWorn.varietyIdx];
            curColorable = preview;
            colorPicker.gameObject.SetActive(false);
            preview.gameObject.SetActive(false);


            // Clicks stay locked until the transition's completion callback wears the cloth and
            // unlocks them.
            Selectable.LockClick();
            wearingTransition.StartTransition(
                varietyDescr.previewSprite, varietyDescr.previewTint,
                varietyDescr.wornSprite, varietyDescr.wornTint,
                preview.transform.position, target.transform.position,
                () => {
                    target.Wear(selWorn);
                    Selectable.UnlockClick();
                }
            );
        }

        private void OnTargetSelected()
        {
            // selWorn.cloth must be one of this instance's clothes, that is, something already
            // worn through it.
            int wornIndex = Array.IndexOf(clothes, selWorn.cloth);
            selPrev.cloth = clothes[wornIndex];
            selPrev.varietyIdx = selWorn.varietyIdx;

            UpdatePreview();
            curColorable = target;
            colorPicker.gameObject.SetActive(true);
            preview.gameObject.SetActive(true);
            focused = this;
        }

        private void OnColorPicked(int colorIndex)
        {
            // The picked color index becomes the variety index.
            selPrev.varietyIdx = colorIndex;
            ClothEntity.VarietyDescriptor varietyDescr = selPrev.cloth.varieties[selPrev.varietyIdx];
            preview.Assign(
                varietyDescr.previewSprite,
                varietyDescr.previewTint,
                varietyDescr.previewHighlight);

            // Only when the target was clicked is the worn marker updated and the target switched
            // to the new variety.
            if (curColorable == target)
            {
                selWorn.varietyIdx = selPrev.varietyIdx;
                target.ChangeVariety(selWorn);
            }
        }

        #region Extended-ability to perform last-minute checks before wearing the cloth

        public Func<VarietyMarker, bool> preWearingCallback;

        /// <summary>
        /// Returns the previous callback so the caller can restore it later.
        /// </summary>
        public Func<VarietyMarker, bool> SetPreWearingCallback(Func<VarietyMarker, bool> callback)
        {
            Func<VarietyMarker, bool> prevValue = preWearingCallback;
            preWearingCallback = callback;
            return prevValue;
        }

        #endregion
    }
}
