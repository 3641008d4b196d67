using UnityEngine;
using UnityEngine.UI;

namespace KidsApp.UI
{
    public class MissionListItem : MonoBehaviour
    {
        public Image thumbnail;
        public bool isLocked;
        public Sprite unlockedImage, lockedImage;

        /// <summary>
        /// name of missions to load will be retreived from this variable
        /// </summary>
        public string missionName;

        void Start()
        {
        }

        void Update()
        {
            // The sprite is set every frame, so changing isLocked at run time updates the
            // thumbnail.
            thumbnail.sprite = isLocked ? lockedImage : unlockedImage;
        }
    }
}
