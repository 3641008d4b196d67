/*
 * Animates a software cursor through an image sequence as AngleToTarget nears a target.
 * Activate(true) starts a per-frame coroutine on the host MonoBehaviour, which must be set
 * beforehand, and that coroutine maps the angle to a wanted frame. Schedule records the frame and
 * starts a single Animate coroutine, which steps toward it at fps and, when loopIndex is set,
 * cycles the images from loopIndex on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Sh.Tools
{
	[System.Serializable]
	public class Crosshair
	{
		#region Variables
		public bool IsActive { get; private set; }
						
		[Tooltip("When the angle becomes greater than this, the first crosshair image would be shown.")]
		public float farAngle = 20;
		
		[Tooltip("When the angle becomes smaller than this, the last crosshair image right before the loop index, would be shown.")]
		public float nearAngle = 0.1f;
		
		[Tooltip("Frame per second")]
		public float fps = 25f;
		
		[Tooltip("This is the index for where the looping animation should start.\nNote: Pass negative value if you don't want the loop animation.")]
		public int loopIndex = -1;
		
		public Texture2D[] images;
		
		public float AngleToTarget { get; set; }
		#endregion
		
		#region private fields
		private int newIndex;
		private MonoBehaviour monoBehaviour;
		private IEnumerator waitForUpdate;
		private IEnumerator waitForAnimate;
		#endregion
		
		public MonoBehaviour MonoBehaviour 
		{
			get { return monoBehaviour; }
			set 
			{
				// Switching hosts deactivates first, because the running coroutines belong to the
				// old host.
				if (monoBehaviour != value)
				{
					Activate(false);
					monoBehaviour = value;
				}
			}
		}
		
		public void Activate(bool active)
		{
			if (active)
			{
				if (!IsActive && images.Length > 0)
					monoBehaviour.StartCoroutine(waitForUpdate = Update ());
			}
			else
			{
				if (waitForUpdate != null)
				{
					monoBehaviour.StopCoroutine(waitForUpdate);
					waitForUpdate = null;
				}
				if (waitForAnimate != null)
				{
					monoBehaviour.StopCoroutine(waitForAnimate);
					waitForAnimate = null;
				}
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
			}
			
			// IsActive becomes true even when images is empty and nothing starts.
			IsActive = active;
		}
		
		IEnumerator Update()
		{
			int index = 0;
			
			while(true)
			{
				// 0 at farAngle or beyond and 1 at nearAngle or closer; e.g. an angle of 10 with
				// the defaults gives about 0.5.
				float normalizedDiffAngle = Mathf.InverseLerp(farAngle, nearAngle, AngleToTarget);
				int indexBeforeLoop = loopIndex > -1 ? loopIndex-1 : images.Length - 1;

				// With 6 images and loopIndex 4 this gives floor(1.5)=1; the last frame before the
				// loop is reached only at nearAngle or closer.
				index = Mathf.FloorToInt(Mathf.Lerp(0, indexBeforeLoop, normalizedDiffAngle));
				
				if (loopIndex > -1)
					index = Mathf.Clamp(index, 0, loopIndex-1);
						
				Schedule(index);
				
				yield return null;
			}
		}
		
		void Schedule(int index)
		{
			newIndex = index;
			
			if (waitForAnimate == null)
				monoBehaviour.StartCoroutine(waitForAnimate = Animate());
		}
		
		IEnumerator Animate()
		{
			int curIndex = 0;
			float delay = 1.0f / fps;
						
			while (true)
			{
				Texture2D c = images[curIndex];
				Cursor.SetCursor(c, new Vector2(c.width/2, c.height/2), CursorMode.ForceSoftware);
				
				yield return new WaitForSeconds(delay);
										
				// After the frame before loopIndex, the images from loopIndex to the end repeat
				// until the wanted frame falls below it, which restarts at frame 0.
				bool playingLoopAnim = loopIndex > -1 && curIndex >= (loopIndex - 1);
				
				if (playingLoopAnim)
				{
					if (newIndex < loopIndex - 1)
						curIndex = 0;
					else
					{
						++curIndex;
						if (curIndex >= images.Length)
							curIndex = loopIndex;
					}
				}
				else
				{
					// Outside the loop it moves up one frame per tick toward the wanted frame, but
					// any drop jumps straight back to frame 0.
					int diff = newIndex - curIndex;
						
					if (diff != 0)
					{
						if (diff > 0)
							++curIndex;
						else
							curIndex = 0;
					}
				}
			}
		}
	}
}
