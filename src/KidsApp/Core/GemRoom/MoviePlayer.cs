using System;
using UnityEngine;
using UnityEngine.UI;

namespace KidsApp.Core.GemRoom
{
  /// <summary>
  /// Wraps a MovieTexture on a RawImage with a separate AudioSource for its sound; both are driven
  /// together by Play, Pause, UnPause and Stop.
  /// </summary>
  public class MoviePlayer : MonoBehaviour
  {
    public enum PlaybackStatus
    {
      None, Stopped, Playing, Paused
    }

    public RawImage display;
    public AudioSource audioSource;

    AspectRatioFitter arFitter;

    public event Action<MoviePlayer> onMovieEnd;
    PlaybackStatus _playback;
    MovieTexture video;

    public bool autoHide = true;

    void Start()
    {
      arFitter = display.GetComponent<AspectRatioFitter>();

      if (autoHide)
      {
        // Hidden at start when autoHide is set, so the player stays invisible until something
        // activates it.
        gameObject.SetActive(false);
      }
    }

    public PlaybackStatus playback
    {
      get { return _playback; }
      set
      {
        // Setting the same status twice does nothing, so onMovieEnd cannot fire twice for one
        // ending.
        if (_playback != value)
        {
          // onMovieEnd fires only on a move from Playing or Paused to Stopped; a stop from None
          // never raises it.
          if ((_playback == PlaybackStatus.Playing || _playback == PlaybackStatus.Paused) && value == PlaybackStatus.Stopped)
          {
            _playback = value;

            if (onMovieEnd != null)
            {
              onMovieEnd(this);
            }
          }
          else
          {
            _playback = value;
          }
        }
      }
    }

    // Update is called once per frame
    void Update()
    {
      // The texture is the only signal of a natural end, so the status is switched to Stopped here
      // to raise onMovieEnd.
      if (playback == PlaybackStatus.Playing && !video.isPlaying)
      {
        playback = PlaybackStatus.Stopped;
      }

      // The Jump button toggles pause; it does nothing while None or Stopped.
      if (Input.GetButtonDown("Jump"))
      {
        if (playback == PlaybackStatus.Playing)
        {
          Pause();
        }
        else if (playback == PlaybackStatus.Paused)
        {
          UnPause();
        }
      }
    }

    /// <summary>
    /// An aspectRatio of 0 means use the texture's own ratio, e.g. 1280 by 720 gives 1.777.
    /// </summary>
    public void Load(MovieTexture video, float aspectRatio = 0)
    {
      display.texture = video;
      audioSource.clip = video.audioClip;
      arFitter.aspectRatio = aspectRatio == 0 ? (float)video.width / video.height : aspectRatio;

      this.video = video;

      // Resets to None without raising onMovieEnd, since only Playing or Paused to Stopped raises
      // it.
      playback = PlaybackStatus.None;
    }

    public void UnLoad()
    {
      // Unity null checks, because UnLoad may run after the display or audio objects were
      // destroyed.
      if (display)
      {
        display.texture = null;
      }

      if (audioSource)
      {
        audioSource.clip = null;
      }

      video = null;

      playback = PlaybackStatus.None;
    }

    public void Play()
    {
      video.Play();
      audioSource.Play();
      playback = PlaybackStatus.Playing;
    }

    public void Pause()
    {
      video.Pause();
      audioSource.Pause();
      playback = PlaybackStatus.Paused;
    }

    public void UnPause()
    {
      // MovieTexture has no resume call; Play continues a paused texture, while the audio needs
      // UnPause to keep its position.
      video.Play();
      audioSource.UnPause();
      playback = PlaybackStatus.Playing;
    }

    public void Stop()
    {
      video.Stop();
      audioSource.Stop();
      playback = PlaybackStatus.Stopped;
    }
  }
}
