/*
 * Plays its SoundEffect on this object's AudioSource after a random delay, waits for it to end,
 * repeats while loop is set, then destroys the GameObject.
 */
using UnityEngine;
using System.Collections;

namespace Sh.Tools
{
	public class SoundEffectPlayer : MonoBehaviour
	{
		public SoundEffect clips;
		public float delayMin = 0f;
		public float delayMax;
		public bool autoPlay;
		public bool loop;
		
		[UnityEngine.Range(0, 1)]
		public float masterVolume = 1.0f; 

		void Start ()
		{
			if (autoPlay)
				DoPlay();
		}
		
		// Update is called once per frame
		void Update () 
		{
		
		}
		
		public void DoPlay()
		{
			StartCoroutine(Play());
		}
		
		IEnumerator Play()
		{
			var audio = GetComponent<AudioSource>();
			
			// loop is checked after each play, so clearing it stops the cycle after the current
			// sound.
			do
			{
				float delay = Random.Range(delayMin, delayMax);
				yield return new WaitForSeconds(delay);
				
				clips.Play(audio, masterVolume, 1, false);
				
				while (audio.isPlaying)
					yield return null;
					
				yield return null;
			}
			while (loop);
			
			Destroy(gameObject);
		}
	}
}
