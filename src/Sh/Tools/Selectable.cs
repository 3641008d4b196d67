/*
 * Fades a sprite toward a highlight colour on press, and Select plays an optional click sound and
 * then invokes onSelected. Ungrouped objects use EventSystem pointer callbacks: a press
 * highlights, a release restores the tint and a click selects. Grouped objects, those with a
 * non-empty groupName, instead poll the mouse against their Collider2D in Update, so dragging a
 * held button across them selects each one as it is entered. All of this input is ignored while
 * the static click lock is held, unless ignoreClickLock is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

namespace Sh.Tools
{
	public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		#region Variables
		/// <summary>
		/// Margin in seconds; a fade finishes once its progress is within this of
		/// highlightDuration.
		/// </summary>
		public const float ColorSmoothThreshold = 0.01f;
		public float highlightDuration = 0.1f;
		public Color highlightColor = Color.gray;
		public SpriteRenderer spriteRenderer;
		public bool ignoreClickLock;
		public AudioClip sfxClick;
		public AudioSource audioSource;
		public bool completeSfxClick;
		
		public string groupName; // you can assign the selectable to a specific group name
		public UnityEvent onSelected;

		private Func<bool, Selectable> onSelecting;
		
		#endregion
		
		#region Externally accessible events
		
		public event System.Action onPointerUp;
		public event System.Action onPointerDown;
		
		#endregion
		
		Color _defaultTint;
		Collider2D colid;
				
		/// <summary>
		/// Target of the latest fade, compared in Update so a fade is not restarted every frame
		/// while the state holds.
		/// </summary>
		Color pendingColor;
		
		/// <summary>
		/// Shared by all instances; each LockClick needs a matching UnlockClick, e.g. two locks and
		/// one unlock stay locked.
		/// </summary>
		static int lockClickCount = 0;
		
		IEnumerator waitForHighlightSprite;
		
		public Color defaultTint 
		{ 
			get 
			{ 
				return _defaultTint; 
			} 
			
			set 
			{
				_defaultTint = value;
				// Writing it also recolours the sprite at once.
				spriteRenderer.color = value;
			} 
		}
		
		public bool isMouseDown { get; private set; }
		
		/// <summary>
		/// Sets the on selecting callback. Returns the previous callback after replaced.
		/// </summary>
		/// <returns>The on selecting callback.</returns>
		/// <param name="callback">Callback.</param>
		public Func<bool, Selectable> SetOnSelectingCallback(Func<bool, Selectable> callback)
		{
			var temp = onSelecting;
			onSelecting = callback;
			
			return temp;
		}
		
		protected virtual void Start()
		{	
			defaultTint = spriteRenderer.color;
			// Update's grouped polling runs only when a Collider2D is found here.
			colid = GetComponent<Collider2D>();
		}
		
		protected virtual void Update()
		{
			if (colid && groupName.Length > 0)
			{
				// Only x and y matter, as OverlapPoint takes a 2D point.
				var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				
				if (!isClickLocked || ignoreClickLock)
				{
					if (Input.GetMouseButton(0) && colid.OverlapPoint(mousePos))
					{
						// Select fires once per entry with the button held, because afterwards the
						// pending colour already equals highlightColor.
						if (pendingColor != highlightColor)
						{
							if (waitForHighlightSprite != null)
								StopCoroutine(waitForHighlightSprite);

							StartCoroutine(waitForHighlightSprite = HighlightSprite(highlightColor));
							
							Select();
						}
					}
					else
					{
						if (pendingColor != defaultTint)
						{
							if (waitForHighlightSprite != null)
								StopCoroutine(waitForHighlightSprite);

							StartCoroutine(waitForHighlightSprite = HighlightSprite(defaultTint));
						}
					}
				}
			}
		}
		
		public void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != 0 /*left button*/)
				return;

			if (isClickLocked && !ignoreClickLock)
				return;
			
			isMouseDown = true;
			
			// Do it only if the current object is not part of selectable group
			if (groupName.Length > 0)
				return;
			
			if (waitForHighlightSprite != null)
				StopCoroutine(waitForHighlightSprite);

			StartCoroutine(waitForHighlightSprite = HighlightSprite(highlightColor));
			
			if (onPointerDown != null)
				onPointerDown();
		}
		
		
		public void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != 0 /*left button*/)
				return;
			
			// A press that began before the lock still gets its release, so isMouseDown cannot
			// stay stuck at true.
			if (isClickLocked && !ignoreClickLock && !isMouseDown)
				return;
			
			isMouseDown = false;
			
			// Do it only if the current object is not part of selectable group
			if (groupName.Length > 0)
				return;
			
			if (waitForHighlightSprite != null)
				StopCoroutine(waitForHighlightSprite);
			
			StartCoroutine(waitForHighlightSprite = HighlightSprite(defaultTint));
			
			if (onPointerUp != null)
				onPointerUp();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != 0 /*left button*/)
				return;
			
			if (isClickLocked && !ignoreClickLock)
				return;
			
			if (groupName.Length > 0)
				return;
			
			Select();
		}

		public virtual void Select()
		{
			if (audioSource && sfxClick)
			{
				// Waits for the source to be idle so a long click sound is neither cut off nor
				// restarted; otherwise clicks overlap through PlayOneShot.
				if (completeSfxClick)
				{
					if (!audioSource.isPlaying)
					{
						audioSource.clip = sfxClick;
						audioSource.Play();
					}
				}
				else
					audioSource.PlayOneShot(sfxClick);
			}
			
			onSelected.Invoke();
		}

		IEnumerator HighlightSprite(Color end)
		{
			pendingColor = end;
			
			var t = 0.0f;
			var tVel = 0.0f;
			var start = spriteRenderer.color;
			var duration = highlightDuration;
			
			// SmoothDamp only approaches duration, so the loop ends within the threshold, e.g.
			// past 0.09 for 0.1; a duration at or below 0.01 skips the loop and avoids dividing by
			// zero.
			while (duration - t > ColorSmoothThreshold)
			{
				t = Mathf.SmoothDamp(t, duration, ref tVel, duration);

				spriteRenderer.color = Color.Lerp(start, end, t/duration);
				yield return null;
			}
			
			spriteRenderer.color = end;

			waitForHighlightSprite = null;
		}
		
		public void Assign(Color tint, Color highlight)
		{
			defaultTint = tint;
			highlightColor = highlight;
		}
		
		public void Assign(Sprite sprite, Color tint, Color highlight)
		{
			spriteRenderer.sprite = sprite;
			defaultTint = tint;
			highlightColor = highlight;
		}
		
		public static void LockClick() { lockClickCount ++; }
		public static void UnlockClick() { lockClickCount --; }
		public static bool isClickLocked { get { return lockClickCount > 0; } }
		/// <summary>
		/// Clears the shared counter whatever its count, releasing every outstanding lock.
		/// </summary>
		public static void ResetLockClick() { lockClickCount = 0; }
	}
}
