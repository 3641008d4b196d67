/*
 * Runs one round of the clothing-store game. Start keeps clicks locked, loads the saved gem flags
 * and hides every player and regal. StartGame shows only the selected player and its regals, wires
 * the wear check and completion, and unlocks clicks either at once or, on hard difficulty, when
 * the stopwatch starts. PreWearing checks each attempted wear against the selected location. A
 * fully dressed player triggers Win and the stopwatch running out triggers GameOver; both stop the
 * game and hand off to GameManager.FinishLevel.
 */
using KidsApp.UI.Dialogs;
using static KidsApp.Core.ClothStore.Regal;
using Sh.Tools;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace KidsApp.Core.ClothStore
{
    public class ClothStoreManager : MonoBehaviour
    {
        // Editor Settings
        public string msgWin = "!ﺕﺰﻓ ﺪﻘﻟ ،ﺖﻨﺴﺣﺃ";
        public string msgFail = "!ﺕﺮﺴﺧ ﺪﻘﻟ";
        public AudioClip sfxWin;
        public AudioClip sfxFail;
        public float flashInLen = 0.2f;
        public float flashOutLen = 1;
        public UnityEngine.UI.Image screenFlashImage;
        public SpriteRenderer background;
        public ClothStorePlayer[] players;
        public PlayerDialog dlgPlayer;
        public LocationDialog dlgLocation;
        public DifficultyDialog dlgDifficulty;
        public KidsApp.UI.Stopwatch stopwatch;

        // Static Properties
        public static ClothStoreManager current { get; private set; }

        // Properties
        public bool isPlayingGame { get; private set; }
        /// <summary>
        /// The selected player id from the dialog is used directly as an index into players.
        /// </summary>
        public ClothStorePlayer curPlayer => players[dlgPlayer.SelectedPlayerId];


        void Start()
        {
            current = this;
            // Clicks stay locked from scene start until StartGame unlocks them.
            Selectable.ResetLockClick();
            Selectable.LockClick();
            LoadGame();

            Array.ForEach(players, p =>
            {
                p.gameObject.SetActive(false);
                Array.ForEach(p.regals, r => r.gameObject.SetActive(false));
            }
            );
        }

        void OnDestroy() => current = null;

        public void RestartGame()
        {
            // Saves gem progress, if it changed, before the scene reload discards this instance.
            StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.SaveIfChanged();
            if (GameManager.Current.IsGamePaused)
                GameManager.Current.ResumeGame();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        public void StartGame()
        {
            GameManager.Current.ShowBtnInGameMenu(true);

            // Enable current player
            for (int i = 0; i < players.Length; i++)
            {
                var p = players[i];
                for (int j = 0; j < p.regals.Length; j++)
                {
                    // Only the selected player's regals get the wear check and are shown; the
                    // others stay hidden from Start.
                    if (dlgPlayer.SelectedPlayerId == i)
                    {
                        p.regals[j].SetPreWearingCallback((cloth) => PreWearing(cloth));
                        p.regals[j].gameObject.SetActive(true);
                    }
                }

                if (dlgPlayer.SelectedPlayerId == i)
                {
                    p.onWearingCompleted += obj => OnWearingCompleted();
                    p.gameObject.SetActive(true);
                }
            }


            // Initialize game depending on the selected difficulty
            if (dlgDifficulty.SelectedDifficultyId == DifficultyDialog.DIFFICULTY_HARD)
            {
                stopwatch.Show();
                // Listeners are cleared before adding, so repeated StartGame calls don't stack
                // OnTimesUp handlers.
                stopwatch.onTimingStarted.RemoveAllListeners();
                stopwatch.onTimesUp.RemoveAllListeners();
                stopwatch.onTimingStarted.AddListener(() => Selectable.UnlockClick());
                stopwatch.onTimesUp.AddListener(() => OnTimesUp());
            }
            else
            {
                Selectable.UnlockClick();
            }

            isPlayingGame = true;
        }

        public void StopGame()
        {
            Selectable.LockClick();
            isPlayingGame = false;
            if (stopwatch.timing)
                stopwatch.StopTiming();
        }

        public bool PreWearing(VarietyMarker clothVariety)
        {
            // A properLocation that doesn't parse as an integer becomes -1. For example, "2" is
            // accepted only while location 2 is selected.
            if (!int.TryParse(clothVariety.cloth.properLocation, out int pl))
                pl = -1;

            if (pl == dlgLocation.SelectedLocationId)
            {
                // The boolean goes back to the regal's pre-wearing callback, and the player gives
                // approve or disapprove feedback either way.
                players[dlgPlayer.SelectedPlayerId].Approve();
                return true;
            }
            else
            {
                players[dlgPlayer.SelectedPlayerId].Disapprove();
                return false;
            }
        }

        void OnWearingCompleted()
        {
            Win();
        }

        public void OnTimesUp()
        {
            GameOver();
        }

        public void Win()
        {
            StopGame();
            StartCoroutine(FlashToLocationBackground());
            var gm = GameManager.Current;

            if (dlgDifficulty.SelectedDifficultyId == DifficultyDialog.DIFFICULTY_HARD)
            {
                // On hard difficulty a win earns the selected location's gem. It is saved at once,
                // and the gem animation shows it after a 2 second delay before the level finishes.
                dlgLocation.enabledGemIcons[dlgLocation.SelectedLocationId] = true;
                SaveGame();
                dlgLocation.gemAnimation.onTransitionCompleted.AddListener(() => StartCoroutine(gm.FinishLevel(msgWin, () => gm.audioMenuSfx.PlayOneShot(sfxWin))));
                dlgLocation.gemAnimation.Invoke("Show", 2f);
            }
            else
            {
                StartCoroutine(gm.FinishLevel(msgWin, () => gm.audioMenuSfx.PlayOneShot(sfxWin)));
            }
        }

        public void GameOver()
        {
            StopGame();
            var gm = GameManager.Current;
            StartCoroutine(gm.FinishLevel(msgFail, () => gm.audioMenuSfx.PlayOneShot(sfxFail)));
        }

        void SaveGame()
        {
            // Writes one character per location; for example, gems for locations 0 and 2 out of
            // four give "1010".
            var sb = new StringBuilder(10);

            for (int i = 0; i < dlgLocation.enabledGemIcons.Length; i++)
                sb.Append(dlgLocation.enabledGemIcons[i] ? '1' : '0');

            StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.Value = sb.ToString();
            StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.SaveIfChanged();
        }

        void LoadGame()
        {
            var s = StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.Value;

            // Any character other than '1' counts as no gem, and an empty string leaves every flag
            // unchanged.
            for (int i = 0; i < s.Length; i++)
                dlgLocation.enabledGemIcons[i] = s[i] == '1';

            dlgLocation.UpdateGemsIconVisual();
        }

        IEnumerator FlashToLocationBackground()
        {
            // Fades to white, then swaps in the location background and hides the regals while the
            // screen is covered, then fades back out.
            yield return StartCoroutine(FlashScreen(true, flashInLen));
            background.sprite = dlgLocation.locationsBackground[dlgLocation.SelectedLocationId];
            var player = players[dlgPlayer.SelectedPlayerId];
            foreach (var r in player.regals)
                r.gameObject.SetActive(false);
            yield return StartCoroutine(FlashScreen(false, flashOutLen));
        }

        IEnumerator FlashScreen(bool flashIn, float len)
        {
            float time = 0;
            var startColor = screenFlashImage.color;
            // Fading out ends at transparent white. Each frame moves the colour by elapsed time
            // over len. The end colour is set after the loop so it is exact even when the last
            // frame overshoots, or when len is 0 and the loop never runs.
            var endColor = flashIn ? Color.white : new Color(1, 1, 1, 0);

            while (time < len)
            {
                screenFlashImage.color = Color.Lerp(startColor, endColor, time / len);
                time += Time.deltaTime;
                yield return null;
            }

            screenFlashImage.color = endColor;
        }
    }
}
