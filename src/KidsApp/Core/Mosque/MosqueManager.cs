/*
 * Controls one round of the mosque game. On start it locks clicks, hides the player and loads
 * saved gems. StartGame hands the chosen prayer and difficulty to BubbleCreator and subscribes to
 * its completion. StopGame decides win or fail from the prayer status. Winning on hard difficulty
 * earns that prayer's gem, which is saved as a string of '1' and '0' characters and shown with an
 * animation before the level ends.
 */
using System;
using System.Collections;
using System.Text;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

using GAF.Core;

using Sh.Tools;
using KidsApp.UI;
using KidsApp.UI.Dialogs;

namespace KidsApp.Core.Mosque {
    public class MosqueManager : MonoBehaviour {
        public static MosqueManager current;

        public AudioClip sfxWin, sfxFail;

        public GAFBakedMovieClip player;
        public GemAnimation gemAnimation;
        public DifficultyDialog dlgDifficulty;
        public NamazDialog dlgNamaz;

        public Stopwatch stopwatch;

        public string msgWin = "!ﺕﺰﻓ ﺪﻘﻟ ،ﺖﻨﺴﺣﺃ";
        public string msgFail = "!ﺕﺮﺴﺧ ﺪﻘﻟ";

        void Awake () {
            current = this;
        }

        void Start () {
            // ResetLockClick clears any leftover count before locking, and clicks stay locked
            // until StartGame unlocks them.
            Selectable.ResetLockClick ();
            Selectable.LockClick ();

            this.ShowPlayer (false);

            LoadGame ();
        }

        void OnDestroy () {
            current = null;
        }

        public void RestartGame () {
            if (GameManager.Current.IsGamePaused) {
                GameManager.Current.ResumeGame ();
            }

            SceneManager.LoadScene (
                SceneManager.GetActiveScene ().name);
        }

        public void StartGame () {
            GameManager.Current.ShowBtnInGameMenu (true);
            Selectable.UnlockClick ();

            // Hard difficulty turns azkar on, so the player must pop each zekr after its action.
            BubbleCreator.current.CreateBubblesForNamaz (
                dlgNamaz.SelectedNamazId,
                dlgDifficulty.SelectedDifficultyId == DifficultyDialog.DIFFICULTY_HARD);
            // StopGame runs when the status passes the last rekaat.
            BubbleCreator.current.onNamazDone += (namazId) => {
                StopGame ();
            };
        }

        public void StopGame () {
            Selectable.LockClick ();

            if (stopwatch.timing)
                stopwatch.StopTiming ();

            // The outcome depends only on isDone, so a call before the last rekaat ends counts as
            // a fail.
            if (BubbleCreator.current.namazStatus.isDone)
                Win ();
            else
                Fail ();
        }

        private void Win () {
            GameManager gm = GameManager.Current;

            // Only the hard difficulty, the one with azkar on, earns the gem for the chosen prayer.
            if (dlgDifficulty.SelectedDifficultyId == DifficultyDialog.DIFFICULTY_HARD) {
                // Gem flags are indexed by namazId, the same index that picks the prayer's
                // sequence.
                dlgNamaz.gems[dlgNamaz.SelectedNamazId].enabled = true;
                SaveGame ();
                // The gem animation plays first, and FinishLevel with the win sound follows it.
                StartCoroutine (PlayGemAnimation (() => {
                    StartCoroutine (
                        gm.FinishLevel (
                            msgWin,
                            () => {
                                gm.audioMenuSfx.PlayOneShot (sfxWin);
                            }));
                }));
            } else {
                StartCoroutine (
                    gm.FinishLevel (
                        msgWin,
                        () => {
                            gm.audioMenuSfx.PlayOneShot (sfxWin);
                        }));
            }
        }

        private void Fail () {
            GameManager gm = GameManager.Current;

            StartCoroutine (
                gm.FinishLevel (
                    msgFail,
                    () => {
                        gm.audioMenuSfx.PlayOneShot (sfxFail);
                    }));
        }

        /// <summary>
        /// Waits two seconds, triggers the Show animation, then waits two more seconds before
        /// handing over.
        /// </summary>
        IEnumerator PlayGemAnimation (Action nextAction) {
            yield return new WaitForSeconds (2f);

            gemAnimation.GetComponent<Animator> ().SetTrigger ("Show");

            yield return new WaitForSeconds (2f);

            nextAction ();
        }

        /// <summary>
        /// Writes one character per gem in index order; for example, earning gems 0 and 2 out of
        /// three gives "101".
        /// </summary>
        void SaveGame () {
            StringBuilder sb = new StringBuilder (10);
            for (int i = 0; i < dlgNamaz.gems.Length; i++) {
                sb.Append (dlgNamaz.gems[i].enabled ? '1' : '0');
            }
            StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.Value = sb.ToString ();
            StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.SaveIfChanged ();
        }

        void LoadGame () {
            string gemAchievedStr = StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.Value;

            // Reads as many flags as the saved string has characters, so the string must not be
            // longer than gems. A shorter string leaves the later gems as they were.
            for (int i = 0; i < gemAchievedStr.Length; i++) {
                dlgNamaz.gems[i].enabled = gemAchievedStr[i] == '1';
            }

            dlgNamaz.UpdateGemsIconVisual ();
        }

        public void ShowPlayer (bool value) {
            player.gameObject.SetActive (value);
        }
    }
}
