/*
 * Drives the gem room's movie buttons. In Start, each button is unlocked when its index is below
 * the stored all-gems counter: a counter of 2 unlocks buttons 0 and 1. An unlocked click disables
 * the GameManager, pauses music and plays the movie; OnMovieEnd restores both. Cancel stops a
 * playing or paused movie.
 */
using Sh.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace KidsApp.Core.GemRoom
{
    public class GemRoomManager : MonoBehaviour
    {
        public MoviePlayer moviePlayer;
        public MovieData[] buttons;

        void Start()
        {
            moviePlayer.onMovieEnd += OnMovieEnd;


            for (int i = 0; i < buttons.Length; i++)
            {
                int index = i;
                buttons[i].GetComponent<Button>().onClick.AddListener(() => OnMovieButtonClicked(index));
                // Unlock state is read once at Start.
                buttons[i].isUnlocked = index < StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value;
            }
        }

        void Update()
        {
            // can be mapped to an "exit-game-menu" or "exit-from-movie-player" methods
            if (Input.GetButtonUp("Cancel"))
            {
                if (moviePlayer.playback == MoviePlayer.PlaybackStatus.Playing
                    || moviePlayer.playback == MoviePlayer.PlaybackStatus.Paused)
                    moviePlayer.Stop();
            }
        }

        private void OnMovieButtonClicked(int index)
        {
            MovieData movieData = buttons[index];

            if (!movieData.isUnlocked)
            {
                // A locked button shows the message box with null text and plays nothing.
                GameManager.Current.MsgBox(null);
                return;
            }
            

            if (movieData.isUnlocked) // play it
            {
                GameManager.Current.ShowBtnInGameMenu(false);
                GameManager.Current.audioMusic.Pause();
                // With the GameManager disabled, its Update no longer runs, so Cancel during a
                // movie stops the movie instead of pausing the game.
                GameManager.Current.enabled = false;

                moviePlayer.gameObject.SetActive(true);
                moviePlayer.Load(movieData.video, movieData.overrideAspectRatio);
                moviePlayer.Play();

                // Gives the player object UI selection focus.
                EventSystem.current.SetSelectedGameObject(moviePlayer.gameObject);
            }
        }

        private void OnMovieEnd(MoviePlayer player)
        {
            moviePlayer.UnLoad();
            moviePlayer.gameObject.SetActive(false);

            GameManager.Current.enabled = true;

            GameManager.Current.audioMusic.UnPause();
            GameManager.Current.ShowBtnInGameMenu(true);
        }
        
        /// <summary>
        /// Unloads the player and clears every button's cached texture before asking Unity to free
        /// unused assets.
        /// </summary>
        private void OnDestroy()
        {
            // just to be sure it's unloaded
            if (moviePlayer)
                moviePlayer.UnLoad();

            foreach (var button in buttons)
            {
                if (button)
                    button.ReleaseMovieTexture();
            }

            Resources.UnloadUnusedAssets();
        }
    }
}
