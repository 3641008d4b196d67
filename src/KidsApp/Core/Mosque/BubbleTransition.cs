/*
 * Moves a game object from a start to an end position and from a start scale to its own scale,
 * shaping the motion with three animation curves, and then reports completion. StartTransition
 * activates the object and runs the coroutine, which calls the given callback first and the
 * inspector event after it.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Events;

namespace KidsApp.Core.Mosque {
    public class BubbleTransition : MonoBehaviour {
        public bool hideOnStartup = true;

        public Vector2 startPos, endPos;
        public float startScale;

        public AnimationCurve curveX, curveY, curveScale;

        public UnityEvent onTransitionCompleted;

        void Start () {
            if (hideOnStartup)
                gameObject.SetActive (false);    
        }

        public void StartTransition (Action callback) {
            gameObject.SetActive (true);
            StartCoroutine (PlayTransition (callback));
        }

        /// <summary>
        /// Positions are given in local space and converted to world space once at the start. Each
        /// curve is evaluated at the elapsed seconds from 0, and the loop lasts as long as the
        /// longest curve.
        /// </summary>
        IEnumerator PlayTransition (Action callback) {
            Vector2 worldStartPos = transform.TransformPoint (startPos);
            Vector2 worldEndPos = transform.TransformPoint (endPos);
            // The object's scale at the start is the target, so it ends at the size it had when
            // the transition began.
            Vector3 endScale = transform.localScale;

            float duration = CalcLongestCurveDuration ();
            float transTime = 0;

            // z is kept from the current position; only x and y are animated.
            var pos = transform.position;
            while (transTime < duration) {
                pos.x = Mathf.Lerp (worldStartPos.x, worldEndPos.x, curveX.Evaluate (transTime));
                pos.y = Mathf.Lerp (worldStartPos.y, worldEndPos.y, curveY.Evaluate (transTime));
                transform.localScale = Vector3.Lerp (startScale * Vector3.one, endScale, curveScale.Evaluate (transTime));
                transform.position = pos;

                transTime += Time.deltaTime;
                yield return null;
            }

            // Snaps to the exact end values, since the last frame can stop short of the curves'
            // end.
            transform.localScale = endScale;
            pos.x = worldEndPos.x;
            pos.y = worldEndPos.y;
            transform.position = pos;

            if (callback != null)
                callback ();

            onTransitionCompleted.Invoke ();
        }

        /// <summary>
        /// Each duration is the span from a curve's first key to its last, so every curve needs at
        /// least one key.
        /// </summary>
        float CalcLongestCurveDuration () {
            var durX = curveX.keys[curveX.keys.Length - 1].time - curveX.keys[0].time;
            var durY = curveY.keys[curveY.keys.Length - 1].time - curveY.keys[0].time;
            var durScale = curveScale.keys[curveScale.keys.Length - 1].time - curveScale.keys[0].time;
            return Mathf.Max (durX, durY, durScale);
        }
    }
}
