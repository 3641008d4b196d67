/*
 * Drives a menu of nested MenuContainer screens: each navigation handler hides one container and
 * shows another. Every container's onShowing event plays a click sound and records that container
 * as curContainer, which the Cancel key uses to go back. Options screens preview settings live and
 * store them only on apply; leaving without applying reloads the stored values. Continue, restart,
 * close and exit to main menu are raised as UnityEvents, while quitting, scene loading, resolution
 * and quality changes are done here. Each time the menu is made visible, ResetMenu returns it to
 * the main screen.
 */
using GAF.Core;
using KidsApp.Core;
using Sh.Tools;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace KidsApp.UI
{
    public class MainMenuController : MonoBehaviour
    {
        public MenuContainer containerMainMenu, containerMissions, containerOptions, containerVideo, containerAudio, containerController, containerCredits, containerConfirmExit, containerConfirmExitToMainMenu;
        public GAFBakedMovieClip gafCredits;
        public Button btnCreditsBack, btnLoadLastGame;
        public RectTransform resolutionList;
        public GameObject resolutionItem;
        public RectTransform missionList;

        /// <summary>
        /// Set by the onShowing handler; ResetMenu clears it, and the containerMainMenu.Show that
        /// follows sets it again.
        /// </summary>
        MenuContainer curContainer;
        Button lastResButton;
        bool visible;

        private void Awake()
        {
        }

        void Start()
        {
            LoadVideoSettings();
            PopulateResolutionList();

            // One shared handler: containers pass themselves as sender, so the cast picks up
            // whichever container is being shown, and a sender of another type leaves curContainer
            // null.
            EventHandler assignCurrentContainer = delegate (object sender, EventArgs e)
            {
                if (sfxMenuClick != null)
                    audioSfx.PlayOneShot(sfxMenuClick, audioSfx.volume);
                curContainer = sender as MenuContainer;
            };
            containerMainMenu.onShowing += assignCurrentContainer;
            containerMissions.onShowing += assignCurrentContainer;
            containerOptions.onShowing += assignCurrentContainer;
            containerVideo.onShowing += assignCurrentContainer;
            containerAudio.onShowing += assignCurrentContainer;
            containerController.onShowing += assignCurrentContainer;
            containerCredits.onShowing += assignCurrentContainer;
            containerConfirmExit.onShowing += assignCurrentContainer;
            containerConfirmExitToMainMenu.onShowing += assignCurrentContainer;

            // With visibleOnStart false the whole object is deactivated here, which also stops
            // Update and Cancel handling; true runs ResetMenu.
            SetVisibility(visibleOnStart, false);

            if (btnCreditsBack)
                btnCreditsBack.onClick.AddListener(() => PlayGafCredits(false));
        }

        private void Update()
        {
            ProcessCancelKey();
        }

        private void ProcessCancelKey()
        {
            // Acts on release, so holding Cancel does not repeat; with curContainer null
            // OnClickBack matches no container and nothing happens.
            if (Input.GetButtonUp("Cancel"))
            {
                //if in main menu, consider it a close action. otherwise, go back to previous submenu
                if (curContainer == containerMainMenu)
                {
                    if (closeOnCancelKey)
                        OnClose.Invoke();
                    else
                        OnClickBack(curContainer);
                }
                else 
                    OnClickBack(curContainer);
                
            }
        }

        void ResetMenu()
        {
            curContainer = null;
            // Hide(true) drops each container's remembered focus, so the next visit starts at its
            // defaultSelection.
            containerMainMenu.Hide(true);
            containerMissions.Hide(true);
            containerOptions.Hide(true);
            containerVideo.Hide(true);
            containerAudio.Hide(true);
            containerController.Hide(true);
            containerCredits.Hide(true);
            containerConfirmExit.Hide(true);
            containerConfirmExitToMainMenu.Hide(true);
            containerMainMenu.Show();
            if (btnLoadLastGame)
                btnLoadLastGame.interactable = StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.Value != string.Empty;
            LoadAudioSettings();
        }

        void LoadVideoSettings()
        {
            selectorQuality.value = QualitySettings.GetQualityLevel();
        }

        void LoadAudioSettings()
        {
            // Stored volumes override any slider preview, and stopped music is started again.
            if (audioMusic)
            {
                audioMusic.volume = StoreManager.FIELD_AUDIO_MUSIC.Value;
                if (!audioMusic.isPlaying)
                    audioMusic.Play();
            }
            if (audioSfx)
                audioSfx.volume = StoreManager.FIELD_AUDIO_SFX.Value;
        }

        public void OnClickNewGame()
        {
            GameManager.Current.ResetGame();
            OnContinue.Invoke();
        }

        public void OnClickContinue()
        {
            OnContinue.Invoke();
        }

        public void OnClickRestart()
        {
            OnRestart.Invoke();
        }

        public void OnClickLoadLastGame()
        {
            print("No implementation");
        }

        public void OnClickMissions()
        {
            // Hide(false) keeps the main menu's focused element so going back restores it; a
            // vertical position of 1 scrolls the mission list to its top.
            containerMainMenu.Hide(false);
            containerMissions.Show();
            var scrollRect = missionList.parent.GetComponent<ScrollRect>();
            scrollRect.verticalNormalizedPosition = 1;

        }

        public void OnClickOptions()
        {
            containerMainMenu.Hide(false);
            containerOptions.Show();
        }

        public void OnClickVideo()
        {
            containerOptions.Hide(false);
            containerVideo.Show();
        }

        /// <summary>
        /// Adds one button per screen resolution and highlights the current one. index is the
        /// position just after the match: with 10 resolutions and a match at i = 3, index is 4 and
        /// the scroll value is 1 - 4/10 = 0.6. With no match, index stays 0 and the list shows from
        /// the top.
        /// </summary>
        void PopulateResolutionList()
        {
            string resStr;
            int index = 0;
            var resolutions = Screen.resolutions;
            for (int i = 0; i < resolutions.Length; i++)
            {
                var res = resolutions[i];
                resStr = string.Format("{0} * {1}", res.width, res.height);

                var item = Instantiate(resolutionItem);
                item.GetComponentInChildren<Text>().text = resStr;
                item.GetComponent<RectTransform>().SetParent(resolutionList, false);
                // Each listener captures its own resolution and button, so clicking an item
                // applies that item's resolution.
                var capturedRes = res;
                var button = item.GetComponent<Button>();
                button.onClick.AddListener(() => OnSelectResolution(capturedRes, button));

                if (Screen.currentResolution.Equals(res))
                {
                    HighlightResButton(button);
                    index = i + 1;
                }
            }

            var scrollRect = resolutionList.parent.GetComponent<ScrollRect>();
            scrollRect.verticalNormalizedPosition = 1 - (float)index / Screen.resolutions.Length;
        }

        public void OnClickAudio()
        {
            containerOptions.Hide(false);
            // Sliders are reset from stored values on every visit, dropping any unapplied preview.
            selectorMusic.value = StoreManager.FIELD_AUDIO_MUSIC.Value;
            selectorSfx.value = StoreManager.FIELD_AUDIO_SFX.Value;
            containerAudio.Show();
        }

        public void OnClickController()
        {
            containerOptions.Hide(false);
            containerController.Show();
        }

        public void OnClickCredits()
        {
            // OnContinue is raised before the credits movie starts; the credits back button later
            // runs PlayGafCredits(false).
            OnClickContinue();
            PlayGafCredits(true);
        }

        public bool isGafCreditsAvailableAndEnabled { get { return gafCredits ? gafCredits.isActiveAndEnabled : false; } }

        public void PlayGafCredits(bool value)
        {
            // While credits play, clicks are locked through Sh.Tools.Selectable and the in-game
            // menu button is hidden; false reverses both.
            if (value) Sh.Tools.Selectable.LockClick();
            else Sh.Tools.Selectable.UnlockClick();
            GameManager.Current.ShowBtnInGameMenu(!value);
            gafCredits.gameObject.SetActive(value);
            btnCreditsBack.gameObject.SetActive(value);
        }

        /// <summary>
        /// Options submenus return to Options, the other screens return to the main menu, and going
        /// back from the main menu opens the exit confirmation. The main menu is hidden with its
        /// focus kept, and the others forget theirs. Going back from audio or video reloads stored
        /// settings, so unapplied changes are dropped. Unknown senders do nothing.
        /// </summary>
        public void OnClickBack(MenuContainer sender)
        {
            if (sender == containerMainMenu)
            {
                containerMainMenu.Hide();
                containerConfirmExit.Show(); 
                return;
            }
            if (sender == containerMissions)
            {
                containerMissions.Hide(true);
                containerMainMenu.Show();
                return;
            }
            if (sender == containerOptions)
            {
                containerOptions.Hide(true);
                containerMainMenu.Show();
                return;
            }
            if (sender == containerVideo)
            {
                containerVideo.Hide(true);
                containerOptions.Show();
                LoadVideoSettings();
                return;
            }
            if (sender == containerAudio)
            {
                containerAudio.Hide(true);
                containerOptions.Show();
                LoadAudioSettings();
                return;
            }
            if (sender == containerController)
            {
                containerController.Hide(true);
                containerOptions.Show();
                return;
            }
            if (sender == containerCredits)
            {
                containerCredits.Hide(true);
                containerMainMenu.Show();
                return;
            }
            if (sender == containerConfirmExit)
            {
                containerConfirmExit.Hide(true);
                containerMainMenu.Show();
                return;
            }
            if (sender == containerConfirmExitToMainMenu)
            {
                containerConfirmExitToMainMenu.Hide(true);
                containerMainMenu.Show();
                return;
            }
        }

        public void OnClickExitToMainMenu()
        {
            containerMainMenu.Hide(false);
            containerConfirmExitToMainMenu.Show();
        }

        public void OnSelectResolution(Resolution res, Button button)
        {
            HighlightResButton(button);
            // The third argument requests full screen, and the resolution's refresh rate is passed
            // along.
            Screen.SetResolution(res.width, res.height, true, res.refreshRate);
        }

        void HighlightResButton(Button button)
        {
            if (lastResButton)
            {
                // Copies the new button's colours, read before the highlight below is applied,
                // onto the previously highlighted button.
                lastResButton.colors = button.colors; //return button color to default
            }
            var colorBlock = button.colors;
            colorBlock.normalColor = colorBlock.highlightedColor;
            button.colors = colorBlock;
            lastResButton = button;
        }


        public Slider selectorQuality;

        public Slider selectorMusic, selectorSfx;
        public AudioSource audioMusic, audioSfx;
        public AudioClip sfxMenuClick;

        /// <summary>
        /// Only a preview: the volume changes at once, but nothing is stored until OnApplyChanges.
        /// </summary>
        public void OnSliderChange(Slider sender)
        {
            if (sender == selectorMusic)
            {
                if (audioMusic)
                    audioMusic.volume = sender.value;
            }
            else if (sender == selectorSfx)
            {
                if (audioSfx)
                    audioSfx.volume = sender.value;
            }
        }

        public void OnApplyChanges(MenuContainer sender)
        {
            if (sender == containerVideo)
            {
                // The slider value is truncated to an int quality index; true also applies the
                // expensive settings changes.
                QualitySettings.SetQualityLevel((int)selectorQuality.value, true);

                containerVideo.Hide(true);
                containerOptions.Show();
                return;
            }
            if (sender == containerAudio)
            {
                // Storing these values is what lets LoadAudioSettings and OnClickAudio bring the
                // volumes back later.
                StoreManager.FIELD_AUDIO_MUSIC.Value = selectorMusic.value;
                StoreManager.FIELD_AUDIO_MUSIC.SaveIfChanged();
                StoreManager.FIELD_AUDIO_SFX.Value = selectorSfx.value;
                StoreManager.FIELD_AUDIO_SFX.SaveIfChanged();

                containerAudio.Hide(true);
                containerOptions.Show();
                return;
            }
        }


        public void OnSelectMission(MissionListItem item)
        {
            // Locked items ignore the click; otherwise OnContinue is raised before the scene named
            // by the item is loaded.
            if (item.isLocked)
                return;
            OnContinue.Invoke();
            SceneManager.LoadScene(item.missionName);
        }

        public string firstLevel;
        public bool closeOnCancelKey;
        const string BUTTON_YES = "yes", BUTTON_NO = "no";
        public void OnConfirmExit(string button) 
        {
            // Matching ignores case, and any text other than yes or no is ignored.
            if (button.ToLower().Equals(BUTTON_YES))
            {
                Application.Quit();
            }
            else if (button.ToLower().Equals(BUTTON_NO))
            {
                OnClickBack(containerConfirmExit);
            }
        }

        public void OnConfirmExitToMainMenu(string button)
        {
            if (button.ToLower().Equals(BUTTON_YES))
            {
                OnExitToMainMenu.Invoke();
            }
            else if (button.ToLower().Equals(BUTTON_NO))
            {
                OnClickBack(containerConfirmExitToMainMenu);
            }
        }

        #region MASTER
        public bool visibleOnStart = true;
        public bool IsVisible()
        {
            return visible;
        }

        public void SetVisibility(bool visible)
        {
            SetVisibility(visible, false);
        }

        /// <summary>
        /// Every time the menu becomes visible it is reset to the main screen; OnClose fires only
        /// when hiding with invokeOnClose true, which the public overload never passes.
        /// </summary>
        protected void SetVisibility(bool visible, bool invokeOnClose)
        {
            this.visible = visible;
            gameObject.SetActive(visible);
            if (visible) ResetMenu();
            if (invokeOnClose && !visible) OnClose.Invoke();
        }

        public Button.ButtonClickedEvent OnClose;
        public Button.ButtonClickedEvent OnExitToMainMenu;
        #endregion
        public Button.ButtonClickedEvent OnContinue;
        public Button.ButtonClickedEvent OnRestart;
    }
}
