/*
 * Plays sprites in sequence on a SpriteRenderer at fps frames per second, optionally sorted by a
 * number in each sprite's name, with an optional sound effect. A non-looping run clears the
 * sprite, waits for the AudioSource to finish and then destroys the GameObject.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Sh.Tools
{
	[RequireComponent(typeof (SpriteRenderer))]
	public class SpriteAnimator : MonoBehaviour
	{
		public bool autoPlay;
		public bool loop;
		public Sprite[] sprites;
		public bool sort;
		public float fps = 25;
		public SoundEffect sfx;
		public string sortTokenRegEx = @"[(](.*?)[)]";

		private bool playing;

		private void Start()
		{
			if (sort)
			{
				Array.Sort(sprites, new SpriteComparer(sortTokenRegEx));
			}

			if (autoPlay)
			{
				DoPlay();
			}
		}

		private void Update()
		{
		}

		#region public functions

		/// <summary>Start playing of the adimation.</summary>
		public void DoPlay()
		{
			// The playing flag is never reset, so repeated calls start only one coroutine.
			if (!playing)
			{
				StartCoroutine(Play());
			}
		}

		#endregion

		private IEnumerator Play()
		{
			playing = true;

			var audio = GetComponent<AudioSource>();
			if (sfx.clips.Length > 0)
			{
				if (audio)
				{
					sfx.Play(audio, 1f, 1f, loop);
				}
				else
				{
					Debug.LogError(
						"AudioSource is not available! Attach it to your SpriteAnimator GameObject.",
						gameObject);
				}
			}

			var sr = GetComponent<SpriteRenderer>();
			// At 25 fps each frame is held for 0.04 s; with loop set this cycle never ends, so the
			// clean-up below runs only when loop is false.
			do
			{
				foreach (Sprite sprite in sprites)
				{
					sr.sprite = sprite;

					yield return new WaitForSeconds(1f/fps);
				}
			} while (loop);

			sr.sprite = null;

			while (audio && audio.isPlaying)
			{
				yield return null;
			}

			Destroy(gameObject);
		}

		private class SpriteComparer : IComparer
		{
			private readonly Regex regEx;

			public SpriteComparer(string sortTokenRegEx)
			{
				regEx = new Regex(sortTokenRegEx);
			}

			public int Compare(object x, object y)
			{
				Match a = regEx.Match((x as Sprite).name);
				Match b = regEx.Match((y as Sprite).name);
				// Sorts in ascending order by the last capture group parsed as an int; with the
				// default pattern a name ending in "(12)" gives 12, and int.Parse throws if that
				// text is not numeric.
				int nx = int.Parse(a.Groups[a.Groups.Count - 1].Value);
				int ny = int.Parse(b.Groups[b.Groups.Count - 1].Value);

				return nx - ny;
			}
		}
	}
}
