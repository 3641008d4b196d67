/*
 * Runs a prayer-step quiz. For a chosen prayer it shows one bubble for each distinct step and
 * checks each popped bubble against the step the current NamazStatus expects. It then plays an
 * approve or disapprove sound and any per-bubble audio, and only after that advances the status.
 * The step tables store each prayer as an array of rekaats, and each rekaat holds an array of
 * actions with a parallel array of azkar. NamazStatus reads those tables through the static
 * current instance and calls back into it when a rekaat ends or the prayer finishes, so Awake must
 * have run before any status is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Assertions;

using Sh.Tools;
using KidsApp.UI;

namespace KidsApp.Core.Mosque {
    public class BubbleCreator : MonoBehaviour {
        /// <summary>
        /// Indices into NAMAZ_SEQUENCES in the order the constructor fills it; they are passed
        /// around as namazId.
        /// </summary>
        public const int NAMAZ_TWO_REKAATS = 0;
        public const int NAMAZ_THREE_REKAATS = 1;
        public const int NAMAZ_FOUR_REKAATS = 2;

        /// <summary>
        /// Each value names one bubble, and bubblesDict maps it to the bubble whose detail equals
        /// it. Action steps and their zekr steps use separate value ranges.
        /// </summary>
        public enum NamazDetails {
            Takbir = 1,
            Ghiam = 2,
            Rokooa = 3,
            Sojood = 4,
            Tashahod = 5,
            TashahodAndSalam = 6,

            // zekr
            TakbirZekr = 30,
            GhiamZekr1 = 31,
            GhiamZekr2 = 32,
            RokooaZekr = 33,
            SojoodZekr = 34,
            TashahodZekr = 35,
            TashahodAndSalamZekr = 36
        }

        /// <summary>
        /// actions[r] and azkar[r] hold rekaat r's steps. The tables below give both rows the same
        /// length in each rekaat, so every action has a matching zekr.
        /// </summary>
        public struct NamazActionZekrPair {
            public NamazDetails[][] actions;
            public NamazDetails[][] azkar;

            public NamazActionZekrPair (NamazDetails[][] action, NamazDetails[][] zekr) {
                this.actions = action;
                this.azkar = zekr;
            }
        }

        /// <summary>
        /// The outer index is the rekaat and the inner index is the step inside it. Only the first
        /// rekaat opens with Takbir, and only the last ends with TashahodAndSalam.
        /// </summary>
        private readonly NamazDetails[][] ACTION_SEQ_FOR_TWO_REKAATS_NAMAZ = new NamazDetails[][] {
            new NamazDetails[] {NamazDetails.Takbir, NamazDetails.Ghiam, NamazDetails.Rokooa, NamazDetails.Sojood},
            new NamazDetails[] {NamazDetails.Ghiam, NamazDetails.Rokooa, NamazDetails.Sojood, NamazDetails.TashahodAndSalam}
        };

        private readonly NamazDetails[][] ZEKR_SEQ_FOR_TWO_REKAATS_NAMAZ = new NamazDetails[][] {
            new NamazDetails[] {NamazDetails.TakbirZekr, NamazDetails.GhiamZekr1, NamazDetails.RokooaZekr, NamazDetails.SojoodZekr},
            new NamazDetails[] {NamazDetails.GhiamZekr1, NamazDetails.RokooaZekr, NamazDetails.SojoodZekr, NamazDetails.TashahodAndSalamZekr}
        };

        /////////
        private readonly NamazDetails[][] ACTION_SEQ_FOR_THREE_REKAATS_NAMAZ = new NamazDetails[][] {
            new NamazDetails[] {NamazDetails.Takbir, NamazDetails.Ghiam, NamazDetails.Rokooa, NamazDetails.Sojood},
            new NamazDetails[] {NamazDetails.Ghiam, NamazDetails.Rokooa, NamazDetails.Sojood, NamazDetails.Tashahod},
            new NamazDetails[] {NamazDetails.Ghiam, NamazDetails.Rokooa, NamazDetails.Sojood, NamazDetails.TashahodAndSalam}
        };

        private readonly NamazDetails[][] ZEKR_SEQ_FOR_THREE_REKAATS_NAMAZ = new NamazDetails[][] {
            new NamazDetails[] {NamazDetails.TakbirZekr, NamazDetails.GhiamZekr1, NamazDetails.RokooaZekr, NamazDetails.SojoodZekr},
            new NamazDetails[] {NamazDetails.GhiamZekr1, NamazDetails.RokooaZekr, NamazDetails.SojoodZekr, NamazDetails.TashahodZekr},
            new NamazDetails[] {NamazDetails.GhiamZekr2, NamazDetails.RokooaZekr, NamazDetails.SojoodZekr, NamazDetails.TashahodAndSalamZekr}
        };

        /////////
        private readonly NamazDetails[][] ACTION_SEQ_FOR_FOUR_REKAATS_NAMAZ = new NamazDetails[][] {
            new NamazDetails[] {NamazDetails.Takbir, NamazDetails.Ghiam, NamazDetails.Rokooa, NamazDetails.Sojood},
            new NamazDetails[] {NamazDetails.Ghiam, NamazDetails.Rokooa, NamazDetails.Sojood, NamazDetails.Tashahod},
            new NamazDetails[] {NamazDetails.Ghiam, NamazDetails.Rokooa, NamazDetails.Sojood},
            new NamazDetails[] {NamazDetails.Ghiam, NamazDetails.Rokooa, NamazDetails.Sojood, NamazDetails.TashahodAndSalam},
        };

        /// <summary>
        /// The third rekaat has three steps instead of four, so its zekr row is also three long to
        /// keep the rows parallel.
        /// </summary>
        private readonly NamazDetails[][] ZEKR_SEQ_FOR_FOUR_REKAATS_NAMAZ = new NamazDetails[][] {
            new NamazDetails[] {NamazDetails.TakbirZekr, NamazDetails.GhiamZekr1, NamazDetails.RokooaZekr, NamazDetails.SojoodZekr},
            new NamazDetails[] {NamazDetails.GhiamZekr1, NamazDetails.RokooaZekr, NamazDetails.SojoodZekr, NamazDetails.TashahodZekr},
            new NamazDetails[] {NamazDetails.GhiamZekr2, NamazDetails.RokooaZekr, NamazDetails.SojoodZekr},
            new NamazDetails[] {NamazDetails.GhiamZekr2, NamazDetails.RokooaZekr, NamazDetails.SojoodZekr, NamazDetails.TashahodAndSalamZekr}
        };

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; NamazStatus and MosqueManager reach the creator
        /// only through this field.
        /// </summary>
        public static BubbleCreator current;

        /// <summary>
        /// Indexed by the NAMAZ_* constants. rekaatCount is actions.Length, so it is 2, 3 and 4 for
        /// ids 0, 1 and 2.
        /// </summary>
        public readonly NamazActionZekrPair[] NAMAZ_SEQUENCES;

        public NamazStatus namazStatus;

        /// <summary>
        /// Seconds of a bubble's detail audio that must play before a key press can cut it short;
        /// the wait uses the shorter of this value and the clip's length.
        /// </summary>
        public float detailAudioNonSkipLength = 2.0f;

        public AudioClip audioApprove, audioDisapprove;
        public AudioSource audioSource;

        public NamazIndicator namazIndicator;

        public event Action<int> onNextRekaat;
        public event Action<int> onNamazDone;

        public BubbleBehaviour[] bubbles;

        [System.NonSerialized]
        public List<BubbleBehaviour> enabledBubbles;

        /// <summary>
        /// Sized to the enum's 13 values. A detail with no bubble makes the lookups in
        /// CreateBubblesForNamaz throw KeyNotFoundException.
        /// </summary>
        public Dictionary<NamazDetails, BubbleBehaviour> bubblesDict = 
            new Dictionary<NamazDetails, BubbleBehaviour> (Enum.GetValues (typeof(NamazDetails)).Length);

        /// <summary>
        /// Field initializers cannot read other instance fields, so the table of pairs is built
        /// here, after the readonly arrays above have been initialised.
        /// </summary>
        public BubbleCreator () {
            NAMAZ_SEQUENCES = new [] {
                new NamazActionZekrPair (ACTION_SEQ_FOR_TWO_REKAATS_NAMAZ, ZEKR_SEQ_FOR_TWO_REKAATS_NAMAZ),
                new NamazActionZekrPair (ACTION_SEQ_FOR_THREE_REKAATS_NAMAZ, ZEKR_SEQ_FOR_THREE_REKAATS_NAMAZ),
                new NamazActionZekrPair (ACTION_SEQ_FOR_FOUR_REKAATS_NAMAZ, ZEKR_SEQ_FOR_FOUR_REKAATS_NAMAZ)};
        }

        private void Awake () {
            current = this;
        }

        /// <summary>
        /// Registers every inspector bubble by its detail, wires both explosion callbacks and hides
        /// the bubble until a prayer is chosen.
        /// </summary>
        private void Start () {
            enabledBubbles = new List<BubbleBehaviour> (bubbles.Length);

            foreach (var bubble in bubbles) {
                // A second bubble with the same detail only logs a warning. It replaces the
                // earlier one in the dictionary, while both keep their callbacks.
                if (bubblesDict.ContainsKey (bubble.detail)) {
                    Debug.LogWarning (String.Format ("'{0}' is repeated!", bubble.detail));
                }
                bubblesDict[bubble.detail] = bubble;
                bubble.SetBubbleExplodingCallback (OnBubbleExploding);
                // OnBubbleExploded is a coroutine, so the handler starts it on this component
                // rather than calling it.
                bubble.onBubbleExploded += (b) => StartCoroutine (OnBubbleExploded (b));

                bubble.Show (false);
            }
        }

        private void OnDestroy () {
            current = null;
        }

        /// <summary>
        /// Resets the status for namazId (0 to 2) and shows each bubble the sequence needs.
        /// lifeCount goes up once per occurrence, so in the two-rekaat prayer Ghiam, Rokooa and
        /// Sojood gain 2 while Takbir and TashahodAndSalam gain 1. OnBubbleExploded hides a bubble
        /// once its count is used up.
        /// </summary>
        public void CreateBubblesForNamaz (int namazId, bool enableAzkar) {
            this.namazStatus = new NamazStatus (namazId, enableAzkar);
            print (namazStatus);

            enabledBubbles.Clear ();

            NamazActionZekrPair seq = NAMAZ_SEQUENCES[namazId];
            BubbleBehaviour bb;

            // enable necessary bubbles for this namaz
            foreach (var actionSeq in seq.actions) {
                foreach (var action in actionSeq) {
                    bb = bubblesDict[action];
                    bb.lifeCount++;
                    // Contains keeps each bubble in the list once, even though it may appear in
                    // several rekaats.
                    if (!enabledBubbles.Contains (bb))
                        enabledBubbles.Add (bb);
                }
            }

            // Zekr bubbles are counted and shown only when azkar are enabled.
            if (enableAzkar) {
                foreach (var azkarSeq in seq.azkar) {
                    foreach (var zekr in azkarSeq) {
                        bb = bubblesDict[zekr];
                        bb.lifeCount++;
                        if (!enabledBubbles.Contains (bb))
                            enabledBubbles.Add (bb);
                    }
                }
            }

            // activate them
            foreach (var bubble in enabledBubbles)
                bubble.Show (true);

            // Panel 0 matches the status's starting rekaat; OnNextRekaat shows the later panels.
            this.namazIndicator.Prepare (namazStatus.rekaatCount, namazStatus.isAzkarEnabled);
            this.namazIndicator.ShowRekaatPanel (0);
        }

        /// <summary>
        /// Called from NamazStatus.curRekaat's setter when the index moves to a rekaat that still
        /// exists.
        /// </summary>
        private void OnNextRekaat (int newRekaat) {
            namazIndicator.ShowRekaatPanel (newRekaat);

            if (onNextRekaat != null)
                onNextRekaat (newRekaat);
        }

        /// <summary>
        /// Called from the same setter after isDone is set, so a listener such as
        /// MosqueManager.StopGame already reads the status as finished.
        /// </summary>
        private void OnNamazDone () {
            if (onNamazDone != null)
                onNamazDone (namazStatus.namazId);
        }

        /// <summary>
        /// Installed on every bubble in Start; it decides whether the popped bubble is the one
        /// expected now. With azkar on, a zekr is due whenever the zekr index trails the action
        /// index, which is right after each action; otherwise the next action is due. The answer
        /// also picks the approve or disapprove clip.
        /// </summary>
        private bool OnBubbleExploding (BubbleBehaviour bubble) {
            bool result;

            if (namazStatus.isAzkarEnabled && namazStatus.nextZekrId < namazStatus.nextActionId)
                result = bubble.detail == namazStatus.nextZekr;
            else
                result = bubble.detail == namazStatus.nextAction;

            if (audioSource) {
                AudioClip clip = result? audioApprove : audioDisapprove;
                if (clip)
                    audioSource.PlayOneShot (clip);
            }

            return result;
        }

        /// <summary>
        /// Runs once a bubble finishes exploding. It marks the step on the indicator, spends one of
        /// the bubble's lives and plays any detail audio while clicks are locked. Only then does it
        /// advance the status, so the expected step stays the same until the audio is over.
        /// </summary>
        private IEnumerator OnBubbleExploded (BubbleBehaviour bubble) {
            namazIndicator.Mark (namazStatus.curRekaat, bubble.detail);

            if (--bubble.lifeCount <= 0) {
                bubble.Show (false);
            }

            if (audioSource && bubble.detailAudio) {
                Selectable.LockClick ();
                // Waits for the approve clip's length so the feedback sound ends before the detail
                // audio starts.
                yield return new WaitForSeconds (audioApprove.length);

                float detailAudioDuration = bubble.detailAudio.length;
                audioSource.clip = bubble.detailAudio;
                audioSource.Play ();

                // For example, with detailAudioNonSkipLength at 2, the first 2 seconds of a
                // 5-second clip cannot be skipped, while a 1-second clip waits only 1 second.
                yield return new WaitForSeconds (Mathf.Min (detailAudioNonSkipLength, detailAudioDuration));

                // After that wait, any held key ends the audio early.
                while (audioSource.isPlaying && !Input.anyKey)
                    yield return null;

                audioSource.Stop ();
                audioSource.clip = null;

                Selectable.UnlockClick ();
            }

            // Advancing may finish a rekaat or the whole prayer, which fires the matching
            // callbacks from inside NamazStatus.
            namazStatus.Next ();
            print (namazStatus);
        }

        /// <summary>
        /// Tracks progress through one prayer: the rekaat index and, inside it, the index of the
        /// next action and of the next zekr. It holds no table itself and reads
        /// BubbleCreator.current for every lookup. Being a struct, it must be advanced through the
        /// creator's namazStatus field directly, as OnBubbleExploded does; calling Next on a copy
        /// would change only the copy.
        /// </summary>
        public struct NamazStatus {
            public int namazId;
            int _curRekaat;

            /// <summary>
            /// The this() call lets the auto-properties be assigned in a struct constructor.
            /// Setting curRekaat to 0 matches the default backing value, so the setter fires no
            /// rekaat callback here.
            /// </summary>
            public NamazStatus (int namazId, bool isAzkarEnabled) : this () {
                this.curRekaat = 0;
                this.nextActionId = 0;
                this.nextZekrId = 0;
                this.isDone = false;
                this.namazId = namazId;
                this.isAzkarEnabled = isAzkarEnabled;
            }

            public int curRekaat {
                get { return _curRekaat; }
                // Any change of rekaat resets both step indices to 0. It then either marks the
                // prayer done and reports it, or announces the new rekaat. Assigning the same
                // value does nothing.
                private set {
                    if (_curRekaat != value) {
                        _curRekaat = value;
                        nextActionId = 0;
                        nextZekrId = 0;

                        // namaz is done!
                        if (curRekaat >= rekaatCount) {
                            isDone = true;
                            BubbleCreator.current.OnNamazDone ();
                        }
                        // else, go to the next rekaat
                        else {
                            BubbleCreator.current.OnNextRekaat (curRekaat);
                        }

                    }
                }
            }

            /// <summary>
            /// Number of rekaats, taken from the action table: 2, 3 or 4 for namazId 0, 1 or 2.
            /// </summary>
            public int rekaatCount {
                get { return BubbleCreator.current.NAMAZ_SEQUENCES[namazId].actions.Length; }
            }

            public int nextActionId { get; private set; }
            public int nextZekrId { get; private set; }

            /// <summary>
            /// Indexes the current rekaat's row, so it needs curRekaat below rekaatCount and
            /// nextActionId below that row's length.
            /// </summary>
            public NamazDetails nextAction {
                get { return BubbleCreator.current.NAMAZ_SEQUENCES[namazId].actions[curRekaat][nextActionId]; }
            }

            public NamazDetails nextZekr {
                get { return BubbleCreator.current.NAMAZ_SEQUENCES[namazId].azkar[curRekaat][nextZekrId]; }
            }

            public bool isAzkarEnabled { get; private set; }
            public bool isDone { get; private set; }

            public override string ToString () {
                return string.Format (
                    "[NamazStatus: namazId={0}, curRekaat={1}, nextActionId={2}, nextZekrId={3}, " +
                    "isZekrEnabled={4}, isDone={5}]",
                    namazId,
                    curRekaat,
                    nextActionId,
                    nextZekrId,
                    isAzkarEnabled,
                    isDone);
            }

            /// <summary>
            /// Advances action/zekr index, move to next rekaat accordingly.
            /// </summary>
            /// <returns><c>true</c>, if next zekr added, <c>false</c> otherwise.</returns>
            public bool Next () {
                if (isDone) {
                    return false; // do nothing cause namaz is finished
                }

                NamazActionZekrPair seq = BubbleCreator.current.NAMAZ_SEQUENCES[namazId];

                // With azkar on, steps alternate: each action pushes nextActionId ahead, and the
                // following call lets nextZekrId catch up. In a four-step rekaat, the fourth
                // action leaves nextActionId at 4 with no rekaat change. The fourth zekr then
                // brings nextZekrId to 4, which equals the row length and moves on to the next
                // rekaat.
                if (isAzkarEnabled && nextZekrId < nextActionId) {
                    if (++nextZekrId >= seq.azkar[curRekaat].Length)
                        curRekaat++;

                    return true;
                } else {
                    // Without azkar, the last action of the row ends the rekaat at once; with
                    // azkar, the rekaat waits for the matching zekr in the branch above.
                    if (++nextActionId >= seq.actions[curRekaat].Length) {
                    
                        if (!isAzkarEnabled) {
                            curRekaat++;
                            return true;
                        }
                    
                    }

                    // Every path past the isDone check returns true.
                    return true;
                }
            }
        } // struct NamazStatus
    }
}
