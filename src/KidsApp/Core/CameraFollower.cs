using UnityEngine;

namespace KidsApp.Core
{
    /// <summary>
    /// Keeps the camera's x on the attached target's x, between the constraints' x where they are
    /// set. The camera moves only when the target's x changes, so a target that stands still
    /// leaves it to whatever else moves it, such as the street's zoom.
    /// </summary>
    public class CameraFollower : MonoBehaviour
    {
        public Transform constraintLeft, constraintRight;

        private Transform target;
        private float targetX;

        /// <summary>
        /// Takes the target's Transform or any of its components, such as its HumanController.
        /// </summary>
        public void Attach(Component target)
        {
            this.target = target ? target.transform : null;
            if (this.target)
                targetX = this.target.position.x;
        }

        public void Detach()
        {
            target = null;
        }

        /// <summary>
        /// Runs after the target has moved in its Update.
        /// </summary>
        void LateUpdate()
        {
            if (!target || target.position.x == targetX)
                return;

            targetX = target.position.x;
            var pos = transform.position;
            pos.x = targetX;
            if (constraintLeft)
                pos.x = Mathf.Max(pos.x, constraintLeft.position.x);
            if (constraintRight)
                pos.x = Mathf.Min(pos.x, constraintRight.position.x);
            transform.position = pos;
        }
    }
}
