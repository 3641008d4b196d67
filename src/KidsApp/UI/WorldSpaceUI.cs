/*
 * At Start, sets this object's Canvas to render with the camera on GameManager's camera follower.
 * The Canvas must be on this object.
 */
using KidsApp.Core;
using UnityEngine;

namespace KidsApp.UI
{
    public class WorldSpaceUI : MonoBehaviour
    {

        void Start()
        {
            GetComponent<Canvas>().worldCamera = GameManager.Current.cameraFollower.GetComponent<Camera>();
        }

        void Update()
        {
        }

        public void Attach(HumanController target)
        {
        }

        public void Detach()
        {
        }
    }
}
