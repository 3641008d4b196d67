// A plain stand-in for the GAF animation plug-in, written from the game's calls: a baked movie clip
// that plays a timeline of a number of frames at a frame rate that the host sets, in scaled time.
using System;
using UnityEngine;

namespace GAF.Core
{
	public class GAFBakedMovieClip : MonoBehaviour
	{
		/// <summary>Host settings: the timeline's length in frames and its frame rate.</summary>
		public int framesCount = 30;
		public float frameRate = 30f;
		/// <summary>Host setting: plays from the first frame each time the clip is enabled.</summary>
		public bool playAutomatically;

		public event Action<GAFBakedMovieClip> on_start_play;
		public event Action<GAFBakedMovieClip> on_stop_play;

		Renderer rendererCache;
		bool playing;
		float time;

		public Renderer cachedRenderer
		{
			get { return rendererCache ? rendererCache : (rendererCache = GetComponent<Renderer>() ?? gameObject.AddComponent<Renderer>()); }
		}

		public uint currentFrameNumber { get { return (uint)Mathf.Min(framesCount - 1, Mathf.FloorToInt(time * frameRate)); } }
		public bool isPlaying() { return playing; }

		public void play()
		{
			if (playing) return;
			playing = true;
			if (on_start_play != null) on_start_play(this);
		}

		public void stop()
		{
			if (!playing) return;
			playing = false;
			time = 0;
			if (on_stop_play != null) on_stop_play(this);
		}

		public void gotoAndPlay(uint frameNumber)
		{
			time = frameNumber / frameRate;
			play();
		}

		void OnEnable()
		{
			if (playAutomatically) gotoAndPlay(0);
		}

		void Update()
		{
			if (!playing) return;
			time += Time.deltaTime;
			if (time * frameRate >= framesCount) stop();
		}

		internal override string Look()
		{
			return playing ? "movie clip at frame " + (currentFrameNumber + 1) + " of " + framesCount : null;
		}
	}
}
