using UnityEngine;
using UnityEngine.UI;
namespace KidsApp.UI.Dialogs
{
    /// <summary>
    /// Shown when a level ends; its buttons are wired in the scene.
    /// </summary>
    public class LevelEndDialog : MonoBehaviour
    {
        public Text text;

        bool isShown;

        void Start()
        {
            // Hidden from the start as MessageBox is, unless Show has already woken an inactive
            // dialog.
            if (!isShown)
                gameObject.SetActive(false);
        }

        /// <summary>
        /// A null message keeps the text the dialog already has, as MessageBox.Show does.
        /// </summary>
        public void Show(string message)
        {
            isShown = true;
            if (message != null)
                text.text = message;

            gameObject.SetActive(true);
        }
    }
}
