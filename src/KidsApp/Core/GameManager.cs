/*
 * Runs a level scene: it registers itself as the static Current in Start and clears that in
 * OnDestroy. Pausing can come from the Cancel button, the in-game menu button or RequestPauseGame.
 * Each passes through CanPauseGame and PauseGame, which lock clicks, scale time to zero and show
 * the menu; ResumeGame reverses this. End of level follows the flags chosen by eolType and runs
 * the FinishLevel coroutine. Changes to five stored gem fields trigger a recount that can raise
 * the all-gems counter and reset the per-area gems.
 */
using Sh.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using KidsApp.UI;

namespace KidsApp.Core
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Null before this object's Start and after its OnDestroy.
        /// </summary>
        public static GameManager Current { get; private set; }

        public event EventHandler OnAttachToPlayer;
        public event EventHandler OnDetachFromPlayer;

        /// <summary>
        /// Bit flags: ActivatorAndSpawner is 3 and needs both. EnableEol compares with == rather
        /// than testing bits.
        /// </summary>
        public enum EolType { Activator = 0x1, Spawner = 0x2, ActivatorAndSpawner = Activator | Spawner }
        public EolType eolType;
        public string eolSpawnerGroupName;
        public float playerRespawnDelay = 3f;
        public string nextLevelName;
        public float finishLevelDelay = 2f;
        public ScreenSpaceUI screenSpaceUI;
        public WorldSpaceUI worldSpaceUI;
        public CameraFollower cameraFollower;
        public GameObject playerInstance;

        public AudioClip levelEndMusic;
        public AudioSource audioMusic, audioMenuSfx;

        public bool kinematicizePushObjects = true;
        public string defaultWeapon;

        public Button btnInGameMenu;
        public bool
            autoHideBtnInGameMenu = true;

        public HumanController Player { get; protected set; }

        /// <summary>
        /// Holds what Utils.ScaleTime stored on pause; ResumeGame hands it back.
        /// </summary>
        private Utils.TimeState pausedTimeState;
        /// <summary>
        /// Frame count of the last resume, compared with Time.frameCount so no pause starts in that
        /// same frame.
        /// </summary>
        private float resumeGameFrameIndex = 0;
        /// <summary>
        /// Static, so it outlives a GameManager instance until the next level load nulls it.
        /// </summary>
        public static string CurCheckPointName { get; private set; }
        private int score;
        public bool isLevelFinished { get; private set; }
        private bool
            isEolActivatorEnabled,
            isEolSpawnerEnabled;
        public bool isDemo;
        private GUIStyle invisibleStyle;
        private bool isPauseRequested;
        private Action onGamePausedCallback;

        void Awake()
        {
        }

        void Start()
        {
            // Applies only to cameras present when Start runs.
            foreach (var cam in Camera.allCameras)
            {
                cam.transparencySortMode = TransparencySortMode.Orthographic;
            }

            Current = this;
            Score = Score; // update UI with default score (it gets zero when resuming or reaching end of level)
            InitAudio();
            if(kinematicizePushObjects)KinematicizePushObjects();

            // pause-game button
            if (btnInGameMenu)
            {
                btnInGameMenu.onClick.AddListener(OnBtnInGameMenuClicked);
            }

            // hide the button on demand
            if (autoHideBtnInGameMenu)
                ShowBtnInGameMenu(false);

            // screen-space UI has been wrongly disabled by the editor owing to persistence of edit-mode visibility
            screenSpaceUI.gameObject.SetActive(true);

            // listen to changes for progress bar updates
            StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.onSaveIfChanged += OnGemIsEarned;
            // These subscriptions must match the removals in OnDestroy, or the stored fields keep
            // calling a destroyed manager.
            StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.onSaveIfChanged += OnGemIsEarned;
            StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.onSaveIfChanged += OnGemIsEarned;
            StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.onSaveIfChanged += OnGemIsEarned;
            StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.onSaveIfChanged += OnGemIsEarned;
        }

        void Update()
        {
            // A pending request stays set until a frame in which the game actually becomes paused.
            // If PauseGame plays the credits instead, IsGamePaused stays false, so the request and
            // its callback wait for a later frame.
            if (Input.GetButtonUp("Cancel") || isPauseRequested)
            {
                if (CanPauseGame())
                {
                    PauseGame();
                    if (isPauseRequested && IsGamePaused)
                    {
                        isPauseRequested = false;
                        if (onGamePausedCallback != null)
                            onGamePausedCallback();
                    }
                }
            }

            // F1 starts binary profiler logging to profiler.log; F2 stops it.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                Profiler.enabled = true;
                Profiler.enableBinaryLog = true;
                Profiler.logFile = "profiler.log";
            }
            else if (Input.GetKeyDown(KeyCode.F2))
            {
                Profiler.enabled = false;
                Profiler.enableBinaryLog = false;
            }
        }

        void OnGUI()
        {
            // Built once, with clear text color so the label is invisible.
            if (invisibleStyle == null)
            {
                invisibleStyle = new GUIStyle();
                invisibleStyle.normal.textColor = Color.clear;
            }

            // just to make profiling more real
            GUILayout.Label(Time.time.ToString(), invisibleStyle);
        }

        /// <summary>
        /// Request the game to get paused as soon as possible.
        /// </summary>
        /// <param name="callback">Called when the game is successfully paused.</param>
        public void RequestPauseGame(Action callback)
        {
            // A second request before pausing replaces the earlier callback; only the latest one
            // runs.
            isPauseRequested = true;
            onGamePausedCallback = callback;
        }

        void OnLevelWasLoaded(int level)
        {
            // Unity message sent after a scene load.
            CurCheckPointName = null; // reset current checkpoint when the level's been loaded
        }

        void OnDestroy()
        {
            Current = null;

            StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.onSaveIfChanged -= OnGemIsEarned;
            StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.onSaveIfChanged -= OnGemIsEarned;
            StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.onSaveIfChanged -= OnGemIsEarned;
            StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.onSaveIfChanged -= OnGemIsEarned;
            StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.onSaveIfChanged -= OnGemIsEarned;
        }
        
        /// <summary>
        /// Entering the activator enables only the activator flag.
        /// </summary>
        private void OnActivatorEnter(Activator.Info info)
        {
            EnableEol(true, false);
        }

        private void OnActivatorStay(Activator.Info info)
        {
        }

        private void OnActivatorExit(Activator.Info info)
        {
        }

        /// <summary>
        /// Each flag is set at most once, and the level finishes only on the transition that
        /// completes eolType. For example, with ActivatorAndSpawner: the activator first does
        /// nothing more, then the spawner starts FinishLevel. So FinishLevel starts at most once
        /// from here.
        /// </summary>
        private void EnableEol(bool eolActivator, bool eolSpawner)
        {
            if(eolActivator && !isEolActivatorEnabled)
            {
                isEolActivatorEnabled = true;
                if (eolType == EolType.Activator
                    || (eolType == EolType.ActivatorAndSpawner && isEolSpawnerEnabled))
                {
                    // yay, we won!
                    StartCoroutine(FinishLevel(null));
                }
            }
            if(eolSpawner && !isEolSpawnerEnabled)
            {
                isEolSpawnerEnabled = true;
                if (eolType == EolType.Spawner
                    || (eolType == EolType.ActivatorAndSpawner && isEolActivatorEnabled))
                {
                    // yay, we won!
                    StartCoroutine(FinishLevel(null));
                }
            }
        }

        private void AttachToPlayer()
        {
            cameraFollower.Attach(Player);
            screenSpaceUI.Attach(Player);
            worldSpaceUI.Attach(Player);

            if(OnAttachToPlayer != null)
                OnAttachToPlayer(this, null);
        }

        /// <summary>
        /// The event is raised before the UI parts detach, in the reverse order of AttachToPlayer.
        /// </summary>
        private void DetachFromPlayer()
        {
            if(OnDetachFromPlayer != null)
                OnDetachFromPlayer(this, null);
            
            worldSpaceUI.Detach();
            screenSpaceUI.Detach();
            cameraFollower.Detach();
        }

        private void KinematicizePushObjects()
        {
            foreach (var o in GameObject.FindGameObjectsWithTag("Push"))
            {
                // Every object tagged Push needs a Rigidbody2D here; without one GetComponent
                // returns null and this line throws.
                o.GetComponent<Rigidbody2D>().isKinematic = true;
            }
        }

        private void InitAudio()
        {
            // A missing source returns early, so neither volume is set and the music does not
            // start.
            if (!audioMenuSfx)
            {
                Debug.LogWarning("audioMenuSfx has not been set!", gameObject);
                return;
            }
            if (!audioMusic)
            {
                Debug.LogWarning("audioMissionMusic has not been set!", gameObject);
                return;
            }

            if (audioMenuSfx)
            {
                audioMenuSfx.volume = StoreManager.FIELD_AUDIO_SFX.Value;
            }
            if (audioMusic)
            {
                audioMusic.volume = StoreManager.FIELD_AUDIO_MUSIC.Value;
            }

            // Volumes come from the stored audio settings before playback starts.
            audioMusic.Play();
        }

        public void ShowBtnInGameMenu(bool show = true)
        {
            if (btnInGameMenu) btnInGameMenu.gameObject.SetActive(show);
        }

        public void OnBtnInGameMenuClicked()
        {
            if (CanPauseGame())
            {
                PauseGame();
            }
        }

        /// <summary>
        /// The frame check stops the same frame's Cancel press that resumed the game from pausing
        /// it again. Pausing is also refused once the level is finished.
        /// </summary>
        private bool CanPauseGame()
        {
            return resumeGameFrameIndex != Time.frameCount && !IsGamePaused && !isLevelFinished;
        }

        public void PauseGame()
        {
            // When the credits are available and enabled, this plays them and returns without
            // pausing; IsGamePaused is unchanged.
            if(screenSpaceUI.inGameMenu.isGafCreditsAvailableAndEnabled)
            {
                screenSpaceUI.inGameMenu.PlayGafCredits(false);
                return;
            }

            Sh.Tools.Selectable.LockClick();
            ShowBtnInGameMenu(false);
            // Time scale goes to 0, and the prior state is saved for ResumeGame.
            Utils.ScaleTime(0, out pausedTimeState);
            screenSpaceUI.inGameMenu.SetVisibility(true);
            IsGamePaused = true;
        }

        public void ResumeGame()
        {
            Utils.ResetScaledTime(pausedTimeState);
            screenSpaceUI.inGameMenu.SetVisibility(false);
            IsGamePaused = false;
            // Recorded so CanPauseGame and IsResumingGame can recognise this frame.
            resumeGameFrameIndex = Time.frameCount;
            ShowBtnInGameMenu(true);
            Sh.Tools.Selectable.UnlockClick();
        }

        public bool IsGamePaused { get; protected set; }

        public bool IsResumingGame
        {
            get
            {
                // True only during the frame in which ResumeGame ran.
                return resumeGameFrameIndex == Time.frameCount;
            }
        }

        public void OnMenuClose()
        {
            if(IsGamePaused)
                ResumeGame();
        }

        public void OnExitToMainMenu()
        {
            // Resumes first so time scale and click lock are restored before MainStreet loads.
            OnMenuClose();

            SceneManager.LoadScene("MainStreet");
        }

        public void OnContinue()
        {
            OnMenuClose();
        }

        public int Score
        {
            get { return score; }
            set
            {
                // Stores the value and pushes it to the score indicator when one is assigned.
                score = value;
                if(screenSpaceUI.scoreIndicator)
                {
                    screenSpaceUI.scoreIndicator.Score = score;
                }
            }
        }

        public IEnumerator FinishLevel(string message, Action callback = null)
        {
            // as we're going to finish the level now - just hide the button again
            ShowBtnInGameMenu(false);

            // Set first so CanPauseGame refuses pausing from here on.
            isLevelFinished = true;
            if (levelEndMusic)
            {
                // Swaps the level music for the end clip, played once without looping.
                audioMusic.clip = levelEndMusic;
                audioMusic.loop = false;
                audioMusic.Play();
            }
            // WaitForSeconds counts scaled time, so the dialog appears after finishLevelDelay
            // seconds of unpaused play.
            yield return new WaitForSeconds(finishLevelDelay);
            screenSpaceUI.levelEndDialog.Show(message);
            if (callback != null)
                callback();
        }

        public void MsgBox(string text)
        {
            screenSpaceUI.messageBox.Show(text);
        }

        public void ResetGame()
        {
            // Returns the all-gems counter and all five area gem fields to their default values,
            // saving each one only if it changed.
            StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value = StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.DefValue;
            StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.SaveIfChanged();

            StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.DefValue;
            StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.SaveIfChanged();

            StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.DefValue;
            StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.SaveIfChanged();

            StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.DefValue;
            StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.SaveIfChanged();

            StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.DefValue;
            StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.SaveIfChanged();

            StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.DefValue;
            StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.SaveIfChanged();
        }

        private void OnGemIsEarned()
        {
            // The grocery, maze and home fields are numeric counts. The cloth-store and mosque
            // fields are strings, concatenated, in which each '1' counts one gem. Example: 2 + 1 +
            // 2 = 5, then "1101" + "10" adds four, giving 9.
            int howManyGemsNow = 0;
            howManyGemsNow += StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Value;
            howManyGemsNow += StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.Value;
            howManyGemsNow += StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.Value;

            string gemStates = StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.Value
                + StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.Value;
            for (int i = 0; i < gemStates.Length; i++)
            {
                if (gemStates[i] == '1')
                    howManyGemsNow++;
            }

            // Acts only at exactly 10 gems while the counter is below 4. With the counter at 3 it
            // becomes 4 and no reset follows; at 4 this block is skipped.
            if (howManyGemsNow == 10 && StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value < 4)
            {
                StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value += 1;
                // Save is called without a change check, so the raised counter is always stored.
                StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Save();


                // reset when all gems completed (that is when Value < 4)
                if (StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value < 4)
                {
                    // Returns the per-area gems to their defaults so they can be collected again.
                    StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.DefValue;
                    StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.SaveIfChanged();
                    StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.DefValue;
                    StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.SaveIfChanged();
                    StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.DefValue;
                    StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.SaveIfChanged();
                    StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.DefValue;
                    StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.SaveIfChanged();
                    StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.Value = StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.DefValue;
                    StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.SaveIfChanged();
                }
            }
        }
    }
}
