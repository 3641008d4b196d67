/*
 * Selectable entrance on the main street that leads to a stage scene. Start subscribes to the
 * Selectable's onSelected and keeps the animator off for animationDelay seconds. Selecting it
 * either shows a message (gem house before all gems are achieved, or a stage outside the demo
 * while in demo mode) or zooms the camera onto the entrance and then has the main street
 * HomeManager load stageName.
 */
using Sh.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace KidsApp.Core.MainStreet
{
    [RequireComponent(typeof(Selectable))]
    public class GameEntry : MonoBehaviour
    {
        public string stageName;
        public Animator animator;
        public bool isGemHouse;
        public bool isInDemo;
        public float cameraSmoothTime = 1f;
        public float cameraZoomInSize = 2f;
        public float animationDelay = 1f;

        private Selectable button;

        IEnumerator Start()
        {
            button = GetComponent<Selectable>();
            button.onSelected.AddListener(CheckIfCanEnter);

            animator.enabled = false;

            if(animationDelay > 0)
            {
                yield return new WaitForSeconds(animationDelay);                
            }

            animator.enabled = true;
        }

        /// <summary>
        /// Clicks stay locked and isCameraInTransition stays true while zooming; loading starts
        /// only once the size is within ZoomInThreshold (0.1) of cameraZoomInSize, e.g. at 2.08 for
        /// a target of 2.
        /// </summary>
        IEnumerator WaitForZoomInCamera()
        {
            HomeManager.current.isCameraInTransition = true;
            Selectable.LockClick();
            var camera = Camera.main;
            var targetPos = transform.position;
            targetPos.z = camera.transform.position.z;
            float zoomVel = 0;
            Vector3 moveVel = Vector3.zero;
            // Stops once the size is within ZoomInThreshold of the target.
            while (Mathf.Abs(camera.orthographicSize - cameraZoomInSize) > HomeManager.ZoomInThreshold)
            {
                Utils.ZoomCamera(camera, cameraZoomInSize, targetPos, ref zoomVel, ref moveVel, cameraSmoothTime);
                yield return null;
            }
            Selectable.UnlockClick();
            HomeManager.current.LoadStage(stageName);
            HomeManager.current.isCameraInTransition = false;
        }

        /// <summary>
        /// The gem-house check runs first, so in demo mode a gem house without all gems shows
        /// MsgBox(null) rather than the demo message.
        /// </summary>
        void CheckIfCanEnter()
        {
            if (isGemHouse && StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value == 0)
            {
                GameManager.Current.MsgBox(null);
            }
            else if(GameManager.Current.isDemo && !isInDemo)
            {
                GameManager.Current.MsgBox(HomeManager.current.msgDemoVersion);
            }
            else
            {
                StartCoroutine(WaitForZoomInCamera());
            }
        }
    }
}
