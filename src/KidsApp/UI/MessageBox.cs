/*
 * Displays a modal message. Show fills the text, activates the box, disables GameManager.Current,
 * hides the in-game menu button and focuses the accept button. Close, reached through that button
 * or the Cancel key, undoes these steps.
 */
using KidsApp.Core;
using Sh.Tools;
using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace KidsApp.UI
{
    public class MessageBox : MonoBehaviour
    {
        public Text text;
        public Button button;

        public string message
        {
            get { return text.text; }
            set { text.text = value; }
        }

        public bool isVisible { get; private set; }

        void Start()
        {
            button.onClick.AddListener(Close);

            // Starts hidden; isVisible is still false here, so OnDisable does not unlock clicks.
            gameObject.SetActive(false);
        }

        void Update()
        {
            if (isVisible && Input.GetButtonUp("Cancel"))
                Close();
        }

        void OnEnable()
        {
            if (isVisible)
                Sh.Tools.Selectable.LockClick();
        }

        void OnDisable()
        {
            if (isVisible)
                Sh.Tools.Selectable.UnlockClick();
        }

        public void Show(string message = null)
        {
            // Set before activation so that OnEnable sees it and locks clicks; Close deactivates
            // while it is still true, so OnDisable unlocks them.
            isVisible = true;
            if (message != null)
                this.message = message;

            gameObject.SetActive(true);

            //hide InGameMenuBtn
            GameManager.Current.ShowBtnInGameMenu(false);

            GameManager.Current.enabled = false;

            //highlight acceptance button
            EventSystem.current.SetSelectedGameObject(button.gameObject);
        }

        public void Close()
        {
            gameObject.SetActive(false);

            //showback InGameMenuBtn again
            GameManager.Current.ShowBtnInGameMenu(true);

            GameManager.Current.enabled = true;

            isVisible = false;
        }
    }
}
