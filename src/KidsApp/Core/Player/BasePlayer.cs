/*
 * Moves a player along x toward whatever 2D collider the user clicks, found by a raycast from the
 * main camera, and drives a walk animator with the normalised speed. Releasing the mouse button
 * sets a Target. TrySetTarget restarts the movement coroutine toward the target's x, keeping the
 * current y and z, and raises onReachDestination on arrival. Approve and Disapprove play a random
 * feedback clip and animation and take the global Selectable click lock until the
 * animation-completed hooks release it. A separate per-player counter can also block clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Sh.Tools;

namespace KidsApp.Core.Player {
    /// <summary>
    /// This should be the only class that manages player's movement in way that doesn't matter
    /// what kind of game it is; side-walk, free-look, flying...
    /// 
    /// What it does:
    /// 		1) Move to a 2D or world position smoothly
    /// 		2) Sends a relative speed property to animation parameter, which is a number
    /// between 0 to 1.
    /// </summary>
    public class BasePlayer : MonoBehaviour {
        /// <summary>
        /// Compared with the squared distance, so the player stops within 0.01 units of the
        /// destination.
        /// </summary>
        public const float REACH_DESTINATION_THRESHOLD = 0.0001f;

        [Tooltip (
            "It is actually \"smoothTime\" that determines a period of time that player needs it" +
            " to get the maximum speed.\n" +
            "The less magnitude of this variable results in the more (greater) acceleration.")]
        public float acceleration = 0.5f;

        public float maxSpeed = 5.0f;

        public Animator animWalk;
        public Animator animApprove;

        public AudioClip[] positiveFeedback;
        public AudioClip[] negativeFeedback;

        public AudioSource audioSource;

        /// <summary>
        /// The running movement coroutine, kept so a new target can stop it; it is null when the
        /// player is idle.
        /// </summary>
        private IEnumerator waitForReachDestination;

        public enum TargetSpace {
            Screen,
            World
        }

        public class Target {
            public Vector2 position { get; private set; }
            public Transform transform { get; private set; }
            public PlayerTarget playerTarget { get; private set; }

            /// <summary>
            /// Converts world points to screen space so both spaces share one ray from the main
            /// camera. On a hit, the target is the hit transform, and the stop position is the
            /// PlayerTarget's stopPosition if there is one, else the hit point. On a miss,
            /// transform is cleared but the previous position and playerTarget stay.
            /// </summary>
            public bool Set (Vector2 position, TargetSpace targetSpace) {
                transform = null;

                if (targetSpace == TargetSpace.World) {
                    position = Camera.main.WorldToScreenPoint (position);
                }

                Ray ray = Camera.main.ScreenPointToRay (position);
                RaycastHit2D hit = Physics2D.Raycast (
                    ray.origin,
                    ray.direction);

                if (hit) {
                    this.transform = hit.transform;
                    playerTarget = transform.GetComponent<PlayerTarget> ();
                    this.position = playerTarget ? playerTarget.stopPosition : hit.point;
                }

                // RaycastHit2D converts to true when a collider was hit.
                return hit;
            }
        }

        public event Action onReachDestination;

        public Target target { get; private set; }

        protected virtual void Start () {
            target = new Target ();

            var cf = Camera.main.GetComponent<CameraFollower> ();
            cf.Attach (transform);
        }

        /// <summary>
        /// Acts on mouse release and is skipped while the game is resuming or either click lock is
        /// held.
        /// </summary>
        protected virtual void Update () {
            if (Input.GetMouseButtonUp (0)) {
                if (!GameManager.Current.IsResumingGame && !isClickLocked && !Selectable.isClickLocked)
                    TrySetTarget (Input.mousePosition, TargetSpace.Screen);
            }
        }

        public bool TrySetTarget (Vector3 point, TargetSpace targetSpace) {
            bool res = target.Set (point, targetSpace);

            if (res) {
                Vector3 start = transform.position;
                // Only x follows the target; y and z stay where they are, matching
                // WaitForReachDestination's rule.
                start.x = target.position.x;

                // Stopping the old coroutine first keeps only one movement running at a time.
                if (waitForReachDestination != null) {
                    StopCoroutine (waitForReachDestination);
                }

                StartCoroutine (
                    waitForReachDestination = this.WaitForReachDestination (start));
            }

            return res;
        }

        /// <param name="destination">Cannot change y.</param>
        public IEnumerator WaitForReachDestination (Vector3 destination) {
            // Flips the sign of the x scale to face the destination; a zero distance gives Sign 1,
            // which faces positive x.
            float faceDir = Mathf.Sign (destination.x - transform.position.x);
            var scale = transform.localScale;
            scale.x = Mathf.Abs (scale.x) * faceDir;
            transform.localScale = scale;

            Vector3 vel = Vector3.zero;
            while ((destination - transform.position).sqrMagnitude > REACH_DESTINATION_THRESHOLD) {
                transform.position = Vector3.SmoothDamp (
                    transform.position, destination, ref vel, acceleration, maxSpeed);
                // Sends |vel.x| / maxSpeed as the speed; for example, 2.5 units/s with maxSpeed 5
                // gives 0.5.
                animWalk.SetFloat ("Speed", Mathf.Abs (vel.x / maxSpeed));
                yield return null;
            }
            // Snaps onto the destination and clears the handle before raising the event, so a
            // handler can set a new target.
            transform.position = destination;
            waitForReachDestination = null;

            OnReachDestination ();
        }

        protected virtual void OnReachDestination () {
            if (onReachDestination != null) {
                onReachDestination ();
            }
        }

        /// <summary>
        /// The global click lock taken here is released by OnApproveAnimCompleted.
        /// </summary>
        public virtual void Approve () {
            Selectable.LockClick ();

            // Integer Random.Range excludes the upper bound, so any clip index can be picked, but
            // the array needs at least one clip.
            audioSource.clip = positiveFeedback[UnityEngine.Random.Range (0, positiveFeedback.Length)];
            audioSource.Play ();

            animApprove.SetTrigger ("Approve");
        }

        public virtual void Disapprove () {
            Selectable.LockClick ();

            audioSource.clip = negativeFeedback[UnityEngine.Random.Range (0, negativeFeedback.Length)];
            audioSource.Play ();

            animApprove.SetTrigger ("Disapprove");
        }

        public virtual void OnApproveAnimCompleted () {
            Selectable.UnlockClick ();
        }

        public virtual void OnDisapproveAnimCompleted () {
            Selectable.UnlockClick ();
        }

        /// <summary>
        /// Per-instance counter, separate from Selectable's global lock. Locks nest, so each
        /// LockClick needs its own UnlockClick.
        /// </summary>
        int lockClickCount = 0;

        public void LockClick () {
            lockClickCount++;
        }

        public void UnlockClick () {
            lockClickCount--;
        }

        public bool isClickLocked {
            get { return lockClickCount > 0; }
        }

        public void ResetLockClick () {
            lockClickCount = 0;
        }

        /// <summary>
        /// Stops the source only when it is playing one of the feedback clips, and leaves any other
        /// audio on it playing.
        /// </summary>
        public void StopPlayingAudio () {
            if (audioSource.isPlaying) {
                if (Array.IndexOf (positiveFeedback, audioSource.clip) != -1
                    || Array.IndexOf (negativeFeedback, audioSource.clip) != -1) {
                    audioSource.Stop ();
                }
            }
        }
    }
}
