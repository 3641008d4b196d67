/*
 * Plays a baked GAF clip together with a separate audio clip. The audio starts audioDelay seconds
 * after the video starts. isPlaying covers the video and audio together and raises onPlay or
 * onStop only when it changes. When the video stops, playback ends at once if there is no source,
 * looping audio is cut, and otherwise it waits for the audio to finish. While playing, Update
 * mirrors the game's pause state onto the audio.
 */
using GAF.Core;
using Sh.Tools;
using System;
using System.Collections;
using UnityEngine;

namespace KidsApp.Core.Home
{
  public class GafAudioVideo : MonoBehaviour
  {
    public event Action<GafAudioVideo> onPlay;
    public event Action<GafAudioVideo> onStop;
    public event Action<GafAudioVideo> onPlayAudio;


    public bool autoPlay = false;

    public GAFBakedMovieClip videoClip;

    public AudioClip audioClip;

    public float audioDelay = 0;
    public AudioSource audioSource;

    bool _isPlaying = false;
    bool isAudioPending = false;

    public bool isPlaying
    {
      get { return _isPlaying; }
      private set
      {
        if (_isPlaying == value)
        {
          return;
        }

        _isPlaying = value;

        if (value)
        {
          if (onPlay != null) onPlay(this);
        }
        else
        {
          if (onStop != null) onStop(this);
        }
      }
    }

    void Start()
    {
      // The audio is started by the video's own start event, so audioDelay counts from when the
      // video actually begins.
      videoClip.on_start_play += obj =>
      {
        StartCoroutine(PlayAudio());
      };

      videoClip.on_stop_play += obj =>
      {
        if (!audioSource)
        {
          isPlaying = false;
        }
        else if (audioSource.loop)
        {
          StopAudio();
          isPlaying = false;
        }
        else
        {
          StartCoroutine(WaitForAudioToComplete());
        }
      };
    }

    void Update()
    {
      if (!isPlaying)
      {
        return;
      }

      // Pause/unpause audio after game paused/unpaused
      if (GameManager.Current.IsGamePaused)
      {
        PauseAudio();
      }
      else
      {
        UnPauseAudio();
      }
    }

    private void OnEnable()
    {
      if (autoPlay)
      {
        Play();
      }
    }

    private void OnDisable()
    {
    }

    public void Play()
    {
      // gotoAndPlay runs one frame later, but isPlaying is set now, so onPlay fires before the
      // video starts.
      StartCoroutine(RunTaskOnNextFrame(() =>
      {
        videoClip.gotoAndPlay(0);
      }));
      isPlaying = true;
    }

    IEnumerator RunTaskOnNextFrame(Action task)
    {
      yield return null;

      task();
    }

    IEnumerator WaitForAudioToComplete()
    {
      // The loop also ends if the source was given another clip, so other audio is never waited
      // on. It waits out a pending audio delay, and a pause, in which the source reports not
      // playing.
      while (isAudioPending || audioClip && audioSource && audioSource.clip == audioClip && (audioSource.isPlaying || GameManager.Current.IsGamePaused))
      {
        yield return null;
      }

      // The clip is cleared only if the source still holds this object's clip.
      if (audioSource.clip == audioClip) audioSource.clip = null;
      isPlaying = false;
    }

    IEnumerator PlayAudio()
    {
      // With no clip or no source, nothing plays and onPlayAudio is not raised.
      if (audioClip && audioSource)
      {
        if (audioDelay > 0)
        {
          // isAudioPending keeps WaitForAudioToComplete waiting while the audio has not started
          // yet.
          isAudioPending = true;
          yield return new WaitForSeconds(audioDelay);
          isAudioPending = false;
        }

        audioSource.clip = audioClip;
        audioSource.Play();

        if (onPlayAudio != null) onPlayAudio(this);
      }
    }

    void StopAudio()
    {
      // This acts only while the source still holds this clip and is playing, so audio set by
      // another owner is left alone.
      if (audioClip && audioSource && audioSource.clip == audioClip && audioSource.isPlaying)
      {
        audioSource.Stop();
        audioSource.clip = null;
      }
    }

    void PauseAudio()
    {
      if (audioClip && audioSource && audioSource.clip == audioClip && audioSource.isPlaying)
      {
        audioSource.Pause();
      }
    }

    void UnPauseAudio()
    {
      // UnPause runs every unpaused frame, with no check that the source is paused.
      if (audioClip && audioSource && audioSource.clip == audioClip)
      {
        audioSource.UnPause();
      }
    }
  }
}
