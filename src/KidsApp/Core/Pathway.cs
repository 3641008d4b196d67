/*
 * Holds an ordered list of waypoints and moves a caller-owned handle back and forth along it,
 * turning around at both ends. Callers get a handle, read its waypoint and call NextWaypoint when
 * they want the next one.
 */
using UnityEngine;

namespace KidsApp.Core
{
    public class Pathway : MonoBehaviour
    {

        public Transform[] waypoints;
        public float standTime = 2f;

        public class NavigatePathHandle
        {
            public int waypointIndex;
            public bool reversed = false;
        }
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnDrawGizmos()
        {
            foreach (Transform waypoint in waypoints)
            {
                // Unity looks up the icon by file name in the project's Gizmos folder.
                Gizmos.DrawIcon(waypoint.position, "waypoint icon.png");
            }
        }

        public NavigatePathHandle GetNavigationHandle(int defaultWaypoint = 0)
        {
            return new NavigatePathHandle { waypointIndex = defaultWaypoint };
        }

        /// <summary>
        /// With 3 waypoints, the index goes 0, 1, 2, 1, 0, 1 and so on. Reaching an end flips
        /// reversed and steps inward in the same call.
        /// </summary>
        public void NextWaypoint(NavigatePathHandle handle)
        {
            int lastIndex = waypoints.Length - 1;


            if (handle.reversed)
            {

                if (handle.waypointIndex == 0)
                {
                    handle.waypointIndex++;
                    handle.reversed = false;
                }
                else
                {
                    handle.waypointIndex--;
                }
            }
            else if (handle.waypointIndex == lastIndex)
            {
                handle.waypointIndex--;
                handle.reversed = true;
            }
            else
            {
                handle.waypointIndex++;
            }
        }

        public Transform GetWaypoint(NavigatePathHandle handle)
        {
            return waypoints[handle.waypointIndex];
        }
    }
}
