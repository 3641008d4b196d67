/*
 * Shows an animated boy-or-girl picker that can open after an optional start delay. Its two
 * buttons become interactable only after the ShowSelectPlayerDialog state has played through, and
 * a click stores which button was pressed and sets ShowDialog false to hide it.
 */
using System.Collections;
using Sh.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace KidsApp.UI.Dialogs
{
    [RequireComponent(typeof(Animator))]
    public class PlayerDialog : MonoBehaviour
    {
        public const int
            PLAYER_BOY = 0,
            PLAYER_GIRL = 1;


        public Button btnBoy, btnGirl;
        public FloatToggleProperty autoStartUpDelay = new FloatToggleProperty(true, 1);

        public UnityEvent onHide;

        Animator anim;

        public int SelectedPlayerId { get; private set; }

        IEnumerator Start()
        {
            anim = GetComponent<Animator>();
            //autoStart
            if (autoStartUpDelay.enabled)
            {
                yield return new WaitForSeconds(autoStartUpDelay.value);
                Show();
            }
        }

        void Update()
        {
            var stateInfo = anim.GetCurrentAnimatorStateInfo(0);
            var enableButtons = stateInfo.IsName("ShowSelectPlayerDialog") && stateInfo.normalizedTime >= 1;
            btnBoy.interactable = btnGirl.interactable = enableButtons;
        }

        public void Show()
        {
            anim.SetBool("ShowDialog", true);
        }

        public void Hide()
        {
            anim.SetBool("ShowDialog", false);
        }

        public void OnSelectPlayer(Button sender)
        {
            // Any sender other than btnBoy, including null, counts as PLAYER_GIRL; before any
            // click the id reads 0, which is PLAYER_BOY.
            SelectedPlayerId = sender == btnBoy ? PLAYER_BOY : PLAYER_GIRL;
            Hide();
        }

        public void OnHide()
        {
            onHide.Invoke();
        }
    }
}
