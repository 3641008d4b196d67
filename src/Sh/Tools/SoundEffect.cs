/*
 * Plays one clip picked at random from a set, applying per-clip scaling and random variance to the
 * requested volume and pitch. Play replaces the source's clip and starts it with those settings,
 * while PlayOneShot layers the clip over whatever is already playing.
 */
using UnityEngine;

namespace Sh.Tools
{
	[System.Serializable]
	public class SoundEffect
	{
		[System.Serializable]
		public class DynamicAudioClip
		{
			public AudioClip audioClip;
			
			public float pitchVarianceLow;
			public float pitchVarianceHigh;
			
			public float volumeVarianceLow;
			public float volumeVarianceHigh;
			
			public float pitchScale = 1.0f;
			public float volumeScale = 1.0f;
		}
		
		public string name;
		public DynamicAudioClip[] clips;
		
		public DynamicAudioClip CurClip { get; protected set; }
		
		public void Play(AudioSource audioSource, float volume = 1, float pitch = 1, bool loop = false)
		{
			// Select curClip
			if (clips.Length <= 0)
				return;
			
			SetupClip(ref volume, ref pitch);

			audioSource.clip = CurClip.audioClip;
			audioSource.volume = volume;
			audioSource.pitch = pitch;
			audioSource.loop = loop;
			
			audioSource.Play();
		}
		
		public void PlayOneShot(AudioSource audioSource, float volume = 1, float pitch = 1)
		{
			if (clips.Length <= 0)
				return;
			
			SetupClip(ref volume, ref pitch);
			
			audioSource.pitch = pitch;
			// The pitch stays set on the source after this call.
			audioSource.PlayOneShot(CurClip.audioClip, volume);
		}
		
		void SetupClip(ref float volume, ref float pitch)
		{
			// Integer Random.Range excludes the upper bound, so any index can be picked.
			CurClip = clips[Random.Range(0, clips.Length)];
			
			pitch *= CurClip.pitchScale;
			pitch += Random.Range( CurClip.pitchVarianceLow, CurClip.pitchVarianceHigh );
			
			volume *= CurClip.volumeScale;
			// E.g. volume 1, volumeScale 0.8 and a variance of -0.1 to 0.1 give a volume from 0.7
			// to 0.9.
			volume += Random.Range( CurClip.volumeVarianceLow, CurClip.volumeVarianceHigh );
		}
	}
}
