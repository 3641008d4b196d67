/*
 * Plays a gem reward. Show puts the element at the screen centre and fires the animator's Show
 * trigger. A coroutine then waits transitionDelay seconds and glides the element onto the gem icon
 * of the location selected in the cloth store's location dialog. The image stays hidden from Start
 * until the glide begins.
 */
using System.Collections;
using KidsApp.Core.ClothStore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace KidsApp.UI
{
	[RequireComponent(typeof (Animator))]
	public class GemAnimation : MonoBehaviour
	{
		public UnityEvent onTransitionCompleted;

		public float transitionDelay = 1.9f;
		public float transitionDuration = 0.3f;

		private Animator anim;
		private RectTransform rectTransform;
		private Image image;

		private void Start()
		{
			anim = GetComponent<Animator>();
			rectTransform = (RectTransform) transform;
			image = GetComponent<Image>();

			image.enabled = false;
		}

		#region public functions

		public void Show()
		{
			PlayAnimation();
			StartCoroutine(PlayTransition());
		}

		#endregion

		private void PlayAnimation()
		{
			// Takes the screen centre in pixels and converts it into the parent's local space; it
			// is then used as the anchored position under top-centre anchors.
			var screen = new Vector2(Screen.width/2, Screen.height/2);
			var anchorPosInParent =
				rectTransform.parent.InverseTransformPoint(screen);

			rectTransform.anchorMin = rectTransform.anchorMax =
				new Vector2(0.5f, 1f);
			rectTransform.anchoredPosition = anchorPosInParent;

			anim.SetTrigger("Show");
		}

		private IEnumerator PlayTransition()
		{
			var dlgLocation = ClothStoreManager.current.dlgLocation;
			var selGemIcon = dlgLocation.gemsIcon[dlgLocation.SelectedLocationId];

			var velPivot = Vector2.zero;
			var velAnchor = Vector2.zero;
			var velScale = Vector2.zero;

			// The targets are read once, before the delay, so the glide does not follow the icon
			// if it moves later; corner 0 from GetWorldCorners is the icon's bottom-left.
			var selGemIconCorners = new Vector3[4];
			selGemIcon.GetWorldCorners(selGemIconCorners);

			var destPivot = Vector2.zero;
			var destAnchorPos = (Vector2) rectTransform.parent
				.InverseTransformPoint(selGemIconCorners[0]);
			var destScale = selGemIcon.localScale;

			yield return new WaitForSeconds(transitionDelay);

			image.enabled = true;

			var time = Time.time;
			// SmoothDamp uses transitionDuration as its smooth time and runs for a fixed two
			// seconds of Time.time, carrying each velocity across frames; the exact targets are
			// assigned afterwards to close any remaining gap.
			while (Time.time - time < 2)
			{
				rectTransform.pivot = Vector2.SmoothDamp(rectTransform.pivot, destPivot,
					ref velPivot, transitionDuration);
				rectTransform.anchoredPosition = Vector2.SmoothDamp(rectTransform.anchoredPosition, destAnchorPos,
					ref velAnchor, transitionDuration);
				rectTransform.localScale = Vector2.SmoothDamp(rectTransform.localScale, destScale,
					ref velScale, transitionDuration);

				yield return null;
			}

			rectTransform.pivot = destPivot;
			rectTransform.anchoredPosition = destAnchorPos;
			rectTransform.localScale = destScale;

			onTransitionCompleted.Invoke();
		}
	}
}
