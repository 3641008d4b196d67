/*
 * Holds references to the on-screen menu, dialogs, health bar, score and message widgets, and
 * connects the in-game menu to GameManager.Current. Awake hides the menu at scene start or logs a
 * warning when it is unassigned. Start routes the menu's close, exit and continue events and its
 * audio sources to the game manager. OnDestroy removes those listeners and audio references again.
 */
using KidsApp.Core;
using KidsApp.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace KidsApp.UI
{
    public class ScreenSpaceUI : MonoBehaviour
    {
        public MainMenuController inGameMenu;
        public LevelEndDialog levelEndDialog;
        public Bar healthBar;
        public ScoreIndicator scoreIndicator;
        public IntroBook introBook;
        public MessageBox messageBox;

        void Awake()
        {
            if (inGameMenu)
            {
                // Awake runs before any Start in the scene, so this flag is already false when the
                // menu's own startup code reads it.
                inGameMenu.visibleOnStart = false;
            }
            else
            {
                Debug.LogWarning(typeof(MainMenuController).Name + " has not been set!", gameObject);
            }
        }

        void Start()
        {
            // Clearing first leaves the GameManager handler as the only runtime listener on each
            // event. Persistent listeners set in the inspector are not affected by
            // RemoveAllListeners.
            inGameMenu.OnClose.RemoveAllListeners();
            inGameMenu.OnClose.AddListener(GameManager.Current.OnMenuClose);
            inGameMenu.OnExitToMainMenu.RemoveAllListeners();
            inGameMenu.OnExitToMainMenu.AddListener(GameManager.Current.OnExitToMainMenu);
            inGameMenu.OnContinue.RemoveAllListeners();
            inGameMenu.OnContinue.AddListener(GameManager.Current.OnContinue);
            inGameMenu.audioMusic = GameManager.Current.audioMusic;
            // A menu sfx source assigned in the inspector is kept, and the game manager's source
            // only fills the gap.
            if (inGameMenu.audioSfx == null && GameManager.Current.audioMenuSfx != null)
            {
                inGameMenu.audioSfx = GameManager.Current.audioMenuSfx;
            }
        }

        void OnDestroy()
        {
            // After this object is gone, the menu no longer calls into the game manager or holds
            // its audio sources.
            inGameMenu.OnClose.RemoveAllListeners();
            inGameMenu.OnExitToMainMenu.RemoveAllListeners();
            inGameMenu.OnContinue.RemoveAllListeners();
            inGameMenu.audioMusic = null;
            inGameMenu.audioSfx = null;
        }

        void Update()
        {
        }

        public void Attach(HumanController target)
        {
        }

        public void Detach()
        {
        }
    }
}
