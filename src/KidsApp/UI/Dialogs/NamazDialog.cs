/*
 * Shows an animated prayer picker that can open after an optional start delay by setting the
 * Animator's ShowDialog flag. Its buttons can be clicked only once the ShowNamazDialog state has
 * played through, and a pick records the id and clears the flag. Each gem indicator shows the
 * enabled or disabled sprite and tint according to its own flag.
 */
using System.Collections;
using Sh.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace KidsApp.UI.Dialogs
{
    [RequireComponent(typeof(Animator))]
    public class NamazDialog : MonoBehaviour
    {
        /// <summary>
        /// Pairs the flag that picks the sprite and tint with the Image they are applied to.
        /// </summary>
        [System.Serializable]
        public struct GemIndicator
        {
            public bool enabled;
            public Image image;
        }

        public const int
                NAMAZ_TWO_REKAATS = 0,
                NAMAZ_THREE_REKAATS = 1,
                NAMAZ_FOUR_REKAATS = 2;


        public FloatToggleProperty autoStartUpDelay = new FloatToggleProperty(true, 1);

        public Button[] namazButtons;
        public GemIndicator[] gems;
        public Color gemIconTintEnabled = Color.white, gemIconTintDisabled = Color.white;
        public Sprite gemIconEnabled, gemIconDisabled;
        public UnityEvent onHide;

        Animator anim;

        /// <summary>
        /// Not set in Start, so until a choice is made it reads 0, the same value as
        /// NAMAZ_TWO_REKAATS.
        /// </summary>
        public int SelectedNamazId { get; private set; }

        IEnumerator Start()
        {
            anim = GetComponent<Animator>();
            if (gems.Length == 0)
                Debug.LogWarning("gemsIcon is 0 length!");
            else
            {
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
            // A normalizedTime of 1 or more means the show clip has finished; buttons stay
            // disabled while it plays and after Hide leaves the state.
            var enableButtons = stateInfo.IsName("ShowNamazDialog") && stateInfo.normalizedTime >= 1;
            System.Array.ForEach(namazButtons, b => b.interactable = enableButtons);
        }

        public void Show()
        {
            anim.SetBool("ShowDialog", true);
        }

        public void Hide()
        {
            anim.SetBool("ShowDialog", false);
        }

        public void OnSelectNamaz(int id)
        {
            SelectedNamazId = id;
            Hide();
        }

        public void OnHide()
        {
            onHide.Invoke();
        }

        public void UpdateGemsIconVisual()
        {
            for (int i = 0; i < gems.Length; i++)
            {
                gems[i].image.sprite = gems[i].enabled ? gemIconEnabled : gemIconDisabled;
                gems[i].image.color = gems[i].enabled ? gemIconTintEnabled : gemIconTintDisabled;
            }
        }
    }
}
