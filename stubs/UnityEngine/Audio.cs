// A plain stand-in for the Unity engine, written from the game's calls: silent audio clips of a
// length, and an AudioSource that plays, pauses, seeks and loops them in unscaled time; the host
// prints each sound as it starts.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

		/// <summary>
		/// channels and stream are ignored here, and the clip keeps only its sample count and
		/// frequency; Unity's clip also records its channel count.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		AudioClip audioClip;
		float sourceVolume = 1f;
		public float pitch = 1f;
		public bool loop;
		float position;
		bool playing, paused;
		readonly List<float> oneShots = new List<float>();

		public AudioClip clip
		{
			get { return audioClip; }
			set
			{
				if (audioClip == value) return;
				audioClip = value;
				playing = paused = false;
				position = 0;
			}
		}

		/// <summary>Kept between 0 and 1, as Unity keeps it.</summary>
		public float volume
		{
			get { return sourceVolume; }
			set { sourceVolume = Mathf.Clamp01(value); }
		}

		public bool isPlaying { get { return (playing && !paused) || oneShots.Count > 0; } }

		public float time
		{
			get { return position; }
			set { position = clip != null ? Mathf.Clamp(value, 0, clip.length) : 0; }
		}

		public void Play()
		{
			if (clip == null || !isActiveAndEnabled) return;
			Host.Print("♪ " + clip.name);
			if (playing && !paused) position = 0;
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = paused = false;
			position = 0;
			oneShots.Clear();
		}

		public void Pause() { if (playing) paused = true; }
		public void UnPause() { paused = false; }

		/// <summary>
		/// volumeScale is ignored here, while Unity multiplies the one-shot's volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale = 1f)
		{
			if (c == null || !isActiveAndEnabled) return;
			Host.Print("♪ " + c.name);
			oneShots.Add(c.length);
		}

		internal override void EngineUpdate()
		{
			float dt = Time.unscaledDeltaTime;
			for (int i = oneShots.Count - 1; i >= 0; i--)
				if ((oneShots[i] -= dt) <= 0) oneShots.RemoveAt(i);
			if (!playing || paused || clip == null) return;
			position += dt;
			if (position < clip.length) return;
			if (loop && clip.length > 0) position %= clip.length;
			else
			{
				playing = paused = false;
				position = 0;
			}
		}

		internal override void CopyEngineState(Component copy, Dictionary<object, object> map)
		{
			((AudioSource)copy).audioClip = audioClip;
			((AudioSource)copy).sourceVolume = sourceVolume;
		}
	}
}
