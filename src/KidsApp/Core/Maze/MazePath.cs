/*
 * Handles one maze route. Pushing its button moves the shared knob point by point along the
 * EdgeCollider2D. The manager then zooms in, and the path plays its bad movie followed by its good
 * one, or only the good one if no bad movie is set. When they are done, it restores the music
 * volume, unlocks clicks, zooms back and raises onMoviesPlayed. The knob and its audio source are
 * not serialized; MazeManager assigns them to every path.
 */
using System.Collections;
using KidsApp.Core.Home;
using Sh.Tools;
using UnityEngine;
using UnityEngine.Events;

namespace KidsApp.Core.Maze
{
    [RequireComponent(typeof(EdgeCollider2D))]
    public class MazePath : MonoBehaviour
    {
        [System.NonSerialized]
        public Transform knob;
        [System.NonSerialized]
        public AudioSource knobAudioSource;
        public Selectable button;
        public Animator buttonBlinkAnimator;
        public float knobSpeed = 1;
        public bool hideKnobOnReaching = true;
        public bool reversePath;
        public GafAudioVideo avGood;
        public GafAudioVideo avBad;
        private EdgeCollider2D colid;
        /// <summary>
        /// isPlayed is set as soon as the button is pushed and is the flag MazeManager checks;
        /// isKnobReached is set only after the knob reaches the last point.
        /// </summary>
        public bool isKnobReached { get; private set; }
        public bool isPlayed { get; private set; }
        public event System.Action<MazePath> onMoviesPlayed;

        // Use this for initialization
        void Start()
        {
            colid = GetComponent<EdgeCollider2D>();
            button.onSelected.AddListener(OnButtonPushed);
            if (avGood) {
                avGood.gameObject.SetActive(false);
            }
            if (avBad) {
                avBad.gameObject.SetActive(false);
            }
        }
        
        void Update()
        {
            // Each frame the knob sound follows the menu effects volume and pauses or resumes with
            // the game.
            knobAudioSource.volume = GameManager.Current.audioMenuSfx.volume;
            if(GameManager.Current.IsGamePaused){
                knobAudioSource.Pause();
            }else{
                knobAudioSource.UnPause();
            }
        }

        /// <summary>
        /// Called when a movie stops. After the bad movie, the good one is started, with Approve
        /// firing when its audio begins. After the good movie, or after the bad one when there is
        /// no good movie, the path tears down.
        /// </summary>
        void onAvStopped(GafAudioVideo av)
        {
            av.gameObject.SetActive(false);
            if (av == avBad && avGood) {
                avGood.onStop += onAvStopped;
                avGood.onPlayAudio += (obj) =>
                {
                    MazeManager.current.Approve();
                };
                avGood.gameObject.SetActive (true);
            } else {
                UnpreparePlayingMovie();
            }
        }

        private Vector2 GetPathPoint(int index, bool applyOffset = true)
        {
            // Points are local to the collider: its offset is added and the path's transform takes
            // them to the world; reversePath walks the same points from the end, e.g. with 5 points
            // index 0 maps to 4.
            return transform.TransformPoint(colid.points [reversePath ? colid.pointCount - 1 - index : index] + colid.offset);
        }

        private void OnButtonPushed()
        {
            // isPlayed is set in the same call that starts the walk, before the knob has moved.
            StartCoroutine(MoveKnobAlongPath());
            buttonBlinkAnimator.enabled = false;
            isPlayed = true;
        }

        private IEnumerator MoveKnobAlongPath()
        {
            // Clicks stay locked for the whole walk and are unlocked at the end; the zoom then
            // locks them again while it runs.
            Selectable.LockClick();
            knob.position = GetPathPoint(0);
            knob.gameObject.SetActive (true);
            knobAudioSource.Play();
            // The knob visits every collider point in order, moving knobSpeed × deltaTime per
            // frame; with speed 1 at 60 fps that is about 0.017 units per frame. MoveTowards lands
            // exactly on the target when it is within one step, which ends the inner loop. Point 0
            // is where the knob starts, so the first pass exits at once.
            for (var i = 0; i < colid.points.Length; i++) {
                var nextPoint = (Vector3)GetPathPoint(i);
                while (knob.position != nextPoint) {
                    knob.position = Vector2.MoveTowards(knob.position, nextPoint, knobSpeed * Time.deltaTime);
                    yield return null;
                }
            }

            Selectable.UnlockClick();
            isKnobReached = true;
            if (hideKnobOnReaching) {
                knob.gameObject.SetActive (false);
            }
            knobAudioSource.Stop();
            // Once the zoom-in finishes, clicks are locked again for the movies;
            // UnpreparePlayingMovie unlocks them.
            MazeManager.current.ZoomInCamera(() => {
                Selectable.LockClick();
                PreparePlayingMovies();
            });
        }
        
        private void PreparePlayingMovies()
        {          
            
            // Music drops to a tenth and UnpreparePlayingMovie multiplies it by 10, so 0.8 becomes
            // 0.08 and then 0.8 again.
            GameManager.Current.audioMusic.volume*=.1f;
            // The bad movie plays first when present, with Disapprove firing when its audio
            // begins; otherwise the good movie plays directly.
            if (avBad) {
                avBad.gameObject.SetActive(true);
                avBad.onStop += onAvStopped;
                avBad.onPlayAudio += (obj) => {
                    MazeManager.current.Disapprove();
                };
            } else {
                avGood.gameObject.SetActive (true);
                avGood.onStop += onAvStopped;
                avGood.onPlayAudio += (obj) => {
                    MazeManager.current.Approve();
                };
            }
        }

        /// <summary>
        /// Removes onAvStopped from both movies, restores the music, unlocks clicks and zooms back
        /// with no callback. It then notifies MazeManager through onMoviesPlayed.
        /// </summary>
        private void UnpreparePlayingMovie()
        {
            if (avGood) {
                avGood.onStop -= onAvStopped;
            }
            if (avBad) {
                avBad.onStop -= onAvStopped;
            }
            GameManager.Current.audioMusic.volume*=10;            
            Selectable.UnlockClick();
            MazeManager.current.ZoomBackCamera(null);
            if (onMoviesPlayed != null) {
                onMoviesPlayed(this);
            }
        }
    }
}
