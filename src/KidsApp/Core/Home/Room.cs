/*
 * One room of the home: its doors, its floor height as virtualZ above the room's own y, and the
 * two transforms that bound the camera follower while the room is current.
 */
using UnityEngine;

namespace KidsApp.Core.Home
{
    public class Room : MonoBehaviour
    {
        public float virtualZ;

        public Door[] doors;
        public Door defaultDoor;

        [Header("Camera Constraints:")]
        public Transform cameraConstraintLeft;
        public Transform cameraConstraintRight;

        void Start()
        {
        }

        /// <summary>
        /// Keeps x and z and sets y to the floor height; a room at y 2 with virtualZ -1.5 maps (4,
        /// 7, 0) to (4, 0.5, 0).
        /// </summary>
        public Vector3 MapPosition(Vector3 value)
        {
            var nv = value;
            nv.y = transform.position.y + virtualZ;
            return nv;
        }

        /// <summary>
        /// The same floor mapping applied to the default door's position.
        /// </summary>
        public Vector3 defaultPosition
        {
            get
            {
                var v = defaultDoor.position;
                v.y = transform.position.y + virtualZ;
                return v;
            }
        }

        public void OnRoomEntered()
        {
        }

        public void OnRoomExit()
        {
            
        }

        public void SetCameraConstraints()
        {
            var cameraFollower = GameManager.Current.cameraFollower;

            cameraFollower.constraintLeft = cameraConstraintLeft;
            cameraFollower.constraintRight = cameraConstraintRight;
        }
    }
}
