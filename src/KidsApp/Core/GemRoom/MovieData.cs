/*
 * Holds one gem-room button's movie and look. The video property loads the MovieTexture from
 * Resources by videoResName on first access and caches it. Unity's bool check treats a destroyed
 * texture as missing, so it reloads then. ReleaseMovieTexture drops the cache, so the next access
 * reloads. Update hides the padlock and whitens the thumbnail once unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace KidsApp.Core.GemRoom
{
    public class MovieData : MonoBehaviour
    {
        [Header("Standalone:")]
        public string videoResName;

        public float overrideAspectRatio;
        private MovieTexture _video;
        
        [Header("Mobile:")]
        public string videoPath;

        [Space]
        public bool isUnlocked;

        public Image
            thumbnail,
            padlock;
        
        public MovieTexture video
        {
            get
            {
                if (!_video) _video = Resources.Load<MovieTexture>(videoResName);
                return _video;
            }
        }

        public void ReleaseMovieTexture()
        {
            _video = null;
        }

        void Update()
        {
            if(isUnlocked)
            {
                padlock.gameObject.SetActive(false);
                thumbnail.color = Color.white;
            }
        }
    }
}
