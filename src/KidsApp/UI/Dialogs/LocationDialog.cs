/*
 * Runs an animated location picker that can open itself after an optional start delay by setting
 * the Animator's ShowDialog flag. The location buttons become clickable only once the show
 * animation has finished. A pick stores the index, relabels the buttons and clears the flag to
 * hide the dialog. Gem icons take the enabled or disabled sprite and tint from enabledGemIcons,
 * and the first gem's layout, captured in Start, is reapplied every frame to the selected
 * location's gem.
 */
using System.Collections;
using Sh.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace KidsApp.UI.Dialogs
{
    [RequireComponent(typeof(Animator))]
    public class LocationDialog : MonoBehaviour
    {
        public const int
            LOCATION_SCHOOL = 0,
            LOCATION_BEDROOM = 1,
            LOCATION_MOSQUE = 2,
            LOCATION_PLAYGROUND = 3;

        public CanvasGroup hostCanvasGroup;
        public FloatToggleProperty autoStartUpDelay = new FloatToggleProperty(true, 1);

        public Button[] locationsButton;
        public RectTransform[] gemsIcon;
        public Sprite[] locationsBackground;
        public Color gemIconTintEnabled = Color.white, gemIconTintDisabled = Color.white;
        public Sprite gemIconEnabled, gemIconDisabled;
        public GemAnimation gemAnimation;
        /// <summary>
        /// Read by index alongside gemsIcon, so it needs at least as many entries; true picks the
        /// enabled sprite and tint.
        /// </summary>
        public bool[] enabledGemIcons;
        public UnityEvent onHide;

        Animator anim;
        Vector3 gemOriginalAnchoredPosition;
        Vector2 gemOriginalAnchorMax, gemOriginalAnchorMin, gemOriginalPivot, gemOriginalSizeDelta, gemOriginalScale;

        public int SelectedLocationId { get; private set; }

        IEnumerator Start()
        {
            // -1 means nothing chosen yet; while it holds, LateUpdate does nothing and Hide turns
            // every label off.
            SelectedLocationId = -1;
            anim = GetComponent<Animator>();
            if (gemsIcon.Length == 0)
                print("gemsIcon is 0 length!");
            else
            {
                // Only the first gem's layout is saved; LateUpdate copies it onto whichever gem is
                // selected.
                var gem = gemsIcon[0];
                gemOriginalAnchoredPosition = gem.anchoredPosition3D;
                gemOriginalAnchorMax = gem.anchorMax;
                gemOriginalAnchorMin = gem.anchorMin;
                gemOriginalPivot = gem.pivot;
                gemOriginalSizeDelta = gem.sizeDelta;
                gemOriginalScale = gem.localScale;

                UpdateGemsIconVisual();
            }
            if (autoStartUpDelay.enabled)
            {
                yield return new WaitForSeconds(autoStartUpDelay.value);
                Show();
            }
        }

        void Update()
        {
            var stateInfo = anim.GetCurrentAnimatorStateInfo(0);
            // Buttons are interactable only while layer 0 is in the show state with normalizedTime
            // at 1 or more, so they stay disabled while the clip plays and after Hide leaves the
            // state.
            var enableButtons = stateInfo.IsName("ShowSelectLocationDialog") && stateInfo.normalizedTime >= 1;
            System.Array.ForEach(locationsButton, b => b.interactable = enableButtons);
        }

        private void LateUpdate()
        {
            // Runs after the Animator has written this frame's values, so the fixed button size
            // and the restored gem layout override what the animation set.
            if (SelectedLocationId != -1)
            {
                var selectedButton = locationsButton[SelectedLocationId];
                var layoutElement = selectedButton.GetComponent<LayoutElement>();
                layoutElement.preferredWidth
                    = layoutElement.minHeight
                    = 196.25f;

                var gem = gemsIcon[SelectedLocationId];
                gem.anchoredPosition3D = gemOriginalAnchoredPosition;
                gem.anchorMax = gemOriginalAnchorMax;
                gem.anchorMin = gemOriginalAnchorMin;
                gem.pivot = gemOriginalPivot;
                gem.sizeDelta = gemOriginalSizeDelta;
                gem.localScale = gemOriginalScale;
            }
        }

        public void Show()
        {
            anim.SetBool("ShowDialog", true);
        }

        public void Hide()
        {
            for (int i = 0; i < locationsButton.Length; i++)
            {
                var txt = locationsButton[i].GetComponentInChildren<Text>();
                if (txt)
                    txt.enabled = i == SelectedLocationId;
                if (i == SelectedLocationId)
                {
                    // Once the show state is left, Update makes every button non-interactable; a
                    // white disabledColor keeps the chosen one from being drawn greyed out.
                    var colorBlock = locationsButton[i].colors;
                    colorBlock.disabledColor = Color.white;
                    locationsButton[i].colors = colorBlock;
                }
            }
            anim.SetBool("ShowDialog", false);
        }

        /// <summary>
        /// The id is used as an index into locationsButton in Hide and into gemsIcon in LateUpdate,
        /// so it must fit both arrays.
        /// </summary>
        public void OnSelectLocation(int locationId)
        {
            SelectedLocationId = locationId;
            Hide();
        }

        public void OnHide()
        {
            onHide.Invoke();
        }

        public void UpdateGemsIconVisual()
        {
            for (int i = 0; i < gemsIcon.Length; i++)
            {
                var img = gemsIcon[i].GetComponent<Image>();
                // Each gemsIcon entry needs an Image component.
                img.sprite = enabledGemIcons[i] ? gemIconEnabled : gemIconDisabled;
                img.color = enabledGemIcons[i] ? gemIconTintEnabled : gemIconTintDisabled;
            }
        }
    }
}
