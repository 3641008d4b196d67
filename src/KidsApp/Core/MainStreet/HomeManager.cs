/*
 * Runs the main street hub scene: it records the camera's starting zoom and position, plays an
 * optional intro on first launch, and on later visits starts the camera zoomed in on the last
 * stage's entrance and eases it back out. The static lastStageName and isStartUp keep their values
 * across scene loads, which is how a return from a stage is recognized. isCameraInTransition and
 * the click lock decide each frame whether the credits buttons can be used, and LoadStage records
 * the stage name before switching scenes.
 */
using Sh.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selectable = Sh.Tools.Selectable;

namespace KidsApp.Core.MainStreet
{
    public class HomeManager : MonoBehaviour
    {
        /// <summary>
        /// Zoom loops here and in GameEntry stop once the orthographic size is within this distance
        /// of the target.
        /// </summary>
        public const float ZoomInThreshold = .1f;

        public bool introAnimation;
        public float cameraSmoothTime = 1;

        public GameEntry[] stages;
        public Transform gemRoomPadlock;

        public string msgDemoVersion = ".ﺖﺳﺍ ﺱﺮﺘﺳﺩ ﺭﺩ ىﺯﺎﺑ ﻞﻣﺎﻛ ﻪﺨﺴﻧ ﺭﺩ ﻕﺎﺗﺍ ﻦﯾﺍ";

        public Button btnCreditsInMenu;
        public Button btnCreditsOnScreen;

        [System.NonSerialized]
        public bool isCameraInTransition;

        Animator anim;
        float cameraDefZoom;
        Vector3 cameraDefPos;
        /// <summary>
        /// Static so it survives scene loads; LoadStage sets it and Start reads it when the hub
        /// scene loads again.
        /// </summary>
        static string lastStageName;
        
        public static HomeManager current { get; private set; }
        /// <summary>
        /// True until the first hub start clears it, directly or through the intro; later hub loads
        /// take the return-from-stage path.
        /// </summary>
        static bool isStartUp = true;

        /// <summary>
        /// Read in Awake, before Start can move the camera to a stage entrance, so the zoom back
        /// has the scene's starting view.
        /// </summary>
        void Awake()
        {
            cameraDefZoom = Camera.main.orthographicSize;
            cameraDefPos = Camera.main.transform.position;
        }

        IEnumerator Start()
        {
            current = this;
            
            anim = GetComponent<Animator>();
            anim.enabled = false;

            var camFollower = Camera.main.GetComponent<CameraFollower>();
            camFollower.Attach(transform);

            // Only a first launch without intro resets the click lock here, one second later; the
            // intro unlocks clicks itself and a return from a stage resets the lock before zooming
            // back.
            var waitForUnlockingClick = isStartUp && !introAnimation;

            if (isStartUp)
            {
                if(introAnimation)
                {
                    StartCoroutine(WaitForPlayIntro());
                }
                else
                {
                    isStartUp = false;
                }
            }
            else if(lastStageName != null)
            {
                ZoomBackCameraFromStage(lastStageName);
            }

            // The padlock is hidden once all gems are achieved, provided some stage is a gem
            // house.
            if(StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value > 0)
            {
                foreach (var s in stages)
                {
                    if (s.isGemHouse)
                    {
                        gemRoomPadlock.gameObject.SetActive(false);
                        break;
                    }
                }
            }

            // initialize btn credits
            btnCreditsOnScreen.onClick.AddListener(OnBtnCreditsClicked);

            if(waitForUnlockingClick)
            {
                yield return new WaitForSeconds(1);
                Selectable.ResetLockClick();
            }
        }

        void OnDestroy()
        {
            // uninitialize btn credits
            btnCreditsOnScreen.onClick.RemoveAllListeners();

            current = null;
        }

        /// <summary>
        /// The menu credits button is disabled during camera moves or while the intro book plays;
        /// the on-screen one is hidden whenever clicks are locked or the intro book plays.
        /// </summary>
        void Update()
        {
            if (btnCreditsInMenu)
            {
                btnCreditsInMenu.interactable = !isCameraInTransition && !GameManager.Current.screenSpaceUI.introBook.isPlaying;
            }

            if(btnCreditsOnScreen)
            {
                btnCreditsOnScreen.gameObject.SetActive(!Selectable.isClickLocked && !GameManager.Current.screenSpaceUI.introBook.isPlaying);
            }
        }

        public bool isPlayingIntro { get; private set; }
        /// <summary>
        /// Waits the length of the animator's current state on layer 0 with clicks locked, then
        /// stops the animator.
        /// </summary>
        IEnumerator WaitForPlayIntro()
        {
            isPlayingIntro = true;

            Selectable.LockClick();
            anim.enabled = true;
            isStartUp = false;
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length);
            anim.enabled = false;
            isPlayingIntro = false;

            Selectable.UnlockClick();
        }

        /// <summary>
        /// Snaps the camera to that entrance's position and zoom, resets the click lock, sets the
        /// entrance's animationDelay to 0, and then eases the camera back out.
        /// </summary>
        public void ZoomBackCameraFromStage(string stageName)
        {
            foreach(var s in stages)
            {
                // Matches on the static lastStageName, not the stageName argument.
                if(s.stageName == lastStageName)
                {
                    var camera = Camera.main;
                    camera.orthographicSize = s.cameraZoomInSize;

                    var pos = s.transform.position;
                    pos.z = camera.transform.position.z;
                    camera.transform.position = pos;

                    Selectable.ResetLockClick();

                    s.animationDelay = 0;
                    
                    ZoomBackCamera();
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing while clicks are locked, so it cannot start during another zoom or the
        /// intro.
        /// </summary>
        public void ZoomBackCamera()
        {
            if (!Selectable.isClickLocked)
            {
                StartCoroutine(WaitForZoomBackCamera());
            }
        }

        /// <summary>
        /// Eases to the zoom and position saved in Awake, with the camera's z kept, until the size
        /// is within ZoomInThreshold.
        /// </summary>
        IEnumerator WaitForZoomBackCamera()
        {
            isCameraInTransition = true;
            Selectable.LockClick();
            var camera = Camera.main;
            var targetPos = cameraDefPos;
            targetPos.z = camera.transform.position.z;
            float zoomVel = 0;
            Vector3 moveVel = Vector3.zero;
            while (Mathf.Abs(camera.orthographicSize - cameraDefZoom) > ZoomInThreshold)
            {
                Utils.ZoomCamera(camera, cameraDefZoom, targetPos, ref zoomVel, ref moveVel, cameraSmoothTime);
                yield return null;
            }
            Selectable.UnlockClick();
            isCameraInTransition = false;
        }

        /// <summary>
        /// The name is stored before loading so the hub can zoom back from this entrance when it
        /// loads again.
        /// </summary>
        public void LoadStage(string name)
        {
            lastStageName = name;
            UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        }

        /// <summary>
        /// Credits open in the callback passed to RequestPauseGame.
        /// </summary>
        void OnBtnCreditsClicked()
        {
            GameManager.Current.RequestPauseGame(() =>
            {
                GameManager.Current.screenSpaceUI.inGameMenu.OnClickCredits();
            });
        }
    }
}
