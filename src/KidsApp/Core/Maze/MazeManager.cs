/*
 * Runs one maze level. It stores the camera's starting zoom and position, hands the shared knob
 * and its audio source to every MazePath, and waits until each path reports that it has been
 * played before ending the level with a saved achievement, a gem animation and the win screen.
 * Paths reach this object through the static current field to zoom the camera in on the display
 * and back again. They also use it to fire the approve and disapprove animator triggers while
 * their movies play.
 */
using System.Collections;
using Sh.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using KidsApp.UI;

namespace KidsApp.Core.Maze
{
    public class MazeManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy; MazePath calls ZoomInCamera, ZoomBackCamera,
        /// Approve and Disapprove through it, so a manager must be alive in the scene.
        /// </summary>
        public static MazeManager current;

        /// <summary>
        /// Passed unchanged to GameManager.FinishLevel as the closing message, msgWin from Win and
        /// msgFail from Fail.
        /// </summary>
        public string msgWin = "!ﺕﺰﻓ ﺪﻘﻟ ،ﺖﻨﺴﺣﺃ";
        public string msgFail = "!ﺕﺮﺴﺧ ﺪﻘﻟ";
        public float cameraSmoothTime = 1.0f;
        public float cameraZoomInSize = 2.0f;
        /// <summary>
        /// The zoom loops stop once the orthographic size is within this distance of the target and
        /// then snap to it; with zoom-in size 2 and threshold 0.05, the loop ends as soon as the
        /// size lies between 1.95 and 2.05.
        /// </summary>
        public float cameraZoomThreshold = 0.05f;

        /// <summary>
        /// Each path gets the knob and its AudioSource in Start, and the level ends only when every
        /// path's isPlayed is true.
        /// </summary>
        public MazePath[] paths;
        public Transform knob;
        public Transform display;
        public AudioClip sfxWin;
        public AudioClip sfxFail;
        public GemAnimation gemAnimation;

        private AudioSource knobAudioSource;
        private float cameraDefZoom;
        private Vector3 cameraDefPos;
        public Animator animApprove;

        private void Awake()
        {
            current = this;
            // Read before any zoom runs, so WaitForZoomBackCamera has the starting view to return
            // to.
            cameraDefZoom = Camera.main.orthographicSize;
            cameraDefPos = Camera.main.transform.position;
            animApprove = GetComponent<Animator>();
        }

        // Use this for initialization
        void Start()
        {
            // Clicks are reset and then locked while the paths are wired; StartGame at the end of
            // Start unlocks them.
            Selectable.ResetLockClick();
            Selectable.LockClick();
            knobAudioSource = knob.GetComponent<AudioSource>();
            // Hidden until a path's MoveKnobAlongPath places and shows it.
            knob.gameObject.SetActive (false);
            LoadGame();
            
            foreach (MazePath path in paths) {
                path.knob = knob;
                path.knobAudioSource = knobAudioSource;
                // Runs whenever any path finishes its movies; it returns at the first path that is
                // not yet played, so StopGame runs only after the paths' flags are all set.
                path.onMoviesPlayed += obj => {
                    foreach (MazePath p in paths) {
                        if (!p.isPlayed) {
                            return;
                        }
                    }

                    StopGame();
                };
            }
            StartGame();
        }

        private void OnDestroy()
        {
            current = null;
        }

        public void RestartGame()
        {
            // A paused game is resumed before the active scene is reloaded by name.
            if (GameManager.Current.IsGamePaused) {
                GameManager.Current.ResumeGame();
            }
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        public void StartGame()
        {
            GameManager.Current.ShowBtnInGameMenu(true);
            Selectable.UnlockClick();
        }

        public void StopGame()
        {
            Selectable.LockClick();
            Win();
        }

        private void Win()
        {
			// The maze achievement is set to 1 and then written by SaveGame through SaveIfChanged.
			StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.Value = 1;
            SaveGame();
            var gm = GameManager.Current;
            // The win sequence waits 2 s, triggers the gem's Show animation, waits 2 s more, then
            // runs FinishLevel with msgWin, whose callback plays the win sound; the screen appears
            // about 4 s after the last path finishes.
            StartCoroutine(PlayGemAnimation(()=> {
                StartCoroutine(gm.FinishLevel(msgWin, ()=> {
                    gm.audioMenuSfx.PlayOneShot(sfxWin);
                }));
            }));
        }

        /// <summary>
        /// Same FinishLevel call as Win but with the fail message and sound, with no gem animation
        /// and nothing saved.
        /// </summary>
        private void Fail()
        {
            var gm = GameManager.Current;
            StartCoroutine(gm.FinishLevel(msgFail, ()=> {
                gm.audioMenuSfx.PlayOneShot(sfxFail);
            }));
        }

        private IEnumerator PlayGemAnimation(System.Action nextAction)
        {
            yield return new WaitForSeconds(2);
            gemAnimation.GetComponent<Animator>().SetTrigger("Show");
            yield return new WaitForSeconds(2);
            nextAction();
        }

        private void SaveGame()
        {
            StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.SaveIfChanged();
        }

        private void LoadGame()
        {
			StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.Load();
        }

        public void ZoomInCamera(System.Action callback)
        {
            StartCoroutine(WaitForZoomInCamera(callback));
        }

        /// <summary>
        /// Clicks stay locked while the camera moves. The target keeps the camera's own z, so only
        /// x, y and size change. zoomVel and moveVel are passed by ref and kept across frames,
        /// letting Utils.ZoomCamera smooth with a continuing velocity.
        /// </summary>
        private IEnumerator WaitForZoomInCamera(System.Action callback)
        {
            Selectable.LockClick();
            var camera = Camera.main;
            var targetPos = display.position;
            targetPos.z = camera.transform.position.z;

            var zoomVel = 0f;
            var moveVel = Vector3.zero;
            while (Mathf.Abs(camera.orthographicSize-cameraZoomInSize) >
                   cameraZoomThreshold) {
                Utils.ZoomCamera(camera, cameraZoomInSize, targetPos, ref zoomVel, ref moveVel, cameraSmoothTime);
                yield return null;
            }

            // The loop stops within the threshold, so size and position are set exactly here
            // before clicks unlock and the callback runs.
            camera.orthographicSize = cameraZoomInSize;
            camera.transform.position = targetPos;

            Selectable.UnlockClick();
            if (callback != null) {
                callback();
            }
        }

        public void ZoomBackCamera(System.Action callback)
        {
            StartCoroutine(WaitForZoomBackCamera(callback));
        }

        /// <summary>
        /// Mirrors WaitForZoomInCamera, heading for the size and position cached in Awake.
        /// </summary>
        private IEnumerator WaitForZoomBackCamera(System.Action callback)
        {
            Selectable.LockClick();
            var camera = Camera.main;
            var targetPos = cameraDefPos;
            targetPos.z = camera.transform.position.z;

            var zoomVel = 0f;
            var moveVel = Vector3.zero;
            while (Mathf.Abs(camera.orthographicSize-cameraDefZoom) >
                   cameraZoomThreshold) {
                Utils.ZoomCamera(camera, cameraDefZoom, targetPos, ref zoomVel, ref moveVel, cameraSmoothTime);
                yield return null;
            }

            camera.orthographicSize = cameraDefZoom;
            camera.transform.position = cameraDefPos;

            Selectable.UnlockClick();
            if (callback != null) {
                callback();
            }
        }
        
        /// <summary>
        /// Both fire triggers on this object's Animator; MazePath calls them when a good or bad
        /// movie starts its audio.
        /// </summary>
        public void Approve()
        {
            animApprove.SetTrigger("Approve");
        }
        public void Disapprove()
        {
            animApprove.SetTrigger("Disapprove");
        }
        
        public void OnApproveAnimCompleted()
        {
            
        }
        public void OnDisapproveAnimCompleted()
        {
            
        }
    }
}
