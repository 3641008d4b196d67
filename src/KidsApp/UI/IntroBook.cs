using System;
using System.Collections;
using KidsApp.Core;
using Sh.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace KidsApp.UI
{
	/// <summary>
	/// Picture book whose narration drives the page turns; each page's audioOffset marks where its
	/// narration starts.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class IntroBook : MonoBehaviour
	{
		public CanvasGroup cover;
		public CanvasGroup pagePair;
		public Image rightPage;
		public Image leftPage;
		public RectTransform pnlPage;
		public Button btnIntro;
		public Button btnNext;
		public Button btnPrev;
		public AudioClip narratorAudio;
		public PagePairData[] pageData;

		private int pageIndex;
		private AudioSource audioSource;
		private float nextAudioOffset;
		private bool isShowingCover;

		public float fadeDuration = 0.3f;

		private void Start()
		{
			pnlPage.gameObject.SetActive(false);

			InitIntroButton();
			btnNext.onClick.AddListener(() => OnNextButtonClicked());
			btnPrev.onClick.AddListener(() => OnPrevButtonClicked());
			audioSource = GetComponent<AudioSource>();
			audioSource.clip = narratorAudio;
		}

		private void Update()
		{
			// The intro button is hidden while clicks are locked, the credits are shown, or a
			// message box is open.
			btnIntro.gameObject.SetActive((!Sh.Tools.Selectable.isClickLocked) && (!GameManager.Current.screenSpaceUI.inGameMenu.isGafCreditsAvailableAndEnabled) && (!GameManager.Current.screenSpaceUI.messageBox.isVisible));

			if (isPlaying)
			{
				audioSource.volume = GameManager.Current.audioMenuSfx.volume;
				// Ducks the music to a quarter of its saved volume while the narration plays; Hide
				// restores it.
				GameManager.Current.audioMusic.volume = StoreManager.FIELD_AUDIO_MUSIC.Value * 0.25f;
				if (GameManager.Current.IsGamePaused)
				{
					audioSource.Pause();
				}
				else
				{
					audioSource.UnPause();
				}
			}
		}

		private void FixedUpdate()
		{
			if (isPlaying)
			{
				if (!GameManager.Current.IsGamePaused)
				{
					// 0 and the sentinel from SetNextAudioOffset mean there is no next page.
					if (audioSource.time >= nextAudioOffset &&
					    nextAudioOffset != 0 &&
					    nextAudioOffset != Int32.MaxValue-1)
					{
						OnNextButtonClicked();
					}
				}
			}
		}

		private void ResetToCoverPage()
		{
			cover.gameObject.SetActive(true);
			pagePair.gameObject.SetActive(true);

			cover.alpha = 1;
			pagePair.alpha = 0;

			pageIndex = 0;

			audioSource.time = 0;
		}

		#region Public functions

		public bool isPlaying { get; private set; }

		private void Show()
		{
			ResetToCoverPage();

			isPlaying = true;
			isShowingCover = true;

			btnNext.gameObject.SetActive(true);
			btnPrev.gameObject.SetActive(false);
			pnlPage.gameObject.SetActive(true);

			audioSource.Play();
			nextAudioOffset = pageData[0].audioOffset;
		}

		private void Hide()
		{
			isPlaying = false;

			audioSource.Stop();
			GameManager.Current.audioMusic.volume = StoreManager.FIELD_AUDIO_MUSIC.Value;

			pnlPage.gameObject.SetActive(false);
		}

		private void OnNextButtonClicked()
		{
			// Turn off Prev and Next in the process of flipping
			btnNext.interactable = false;
			btnPrev.interactable = false;

			if (isShowingCover)
			{
				// Do the cover fade out first
				isShowingCover = false;
				// The cover fades without turning the page; pageIndex stays 0 for the first
				// spread.
				StartCoroutine(Fade(cover, false));
			}
			else
			{
				pageIndex++;
			}

			// Set before the page changes so FixedUpdate does not fire again at the same offset.
			SetNextAudioOffset();
			StartCoroutine(GoToCurPage());
			ActiveNextAndPrevButtonsIfNeeded();
		}

		private void OnPrevButtonClicked()
		{
			// turn off Prev and Next buttons in the process of flipping
			btnNext.interactable = false;
			btnPrev.interactable = false;

			// change to previous page information.
			pageIndex--;

			// Prev sets the offset only after the seek, once pageIndex has been clamped.
			StartCoroutine(GoToCurPage(() =>
			{
				SetNextAudioOffset();
			}));

			ActiveNextAndPrevButtonsIfNeeded();
		}

		#endregion

		#region Coroutines

		/// <summary>
		/// Fade animation coroutine.
		/// </summary>
		/// <param name="group">Target to animate.</param>
		/// <param name="fadeIn">Is active state of the target is set to true, value of this parameter should be true.
		/// If active state of the target is set to false, value of this parameter should be false.</param>
		/// <param name="callback">Action that is called at the end of animation.</param>
		private IEnumerator Fade(CanvasGroup group, bool fadeIn, Action callback = null)
		{
			// Reaching the end of fadeDuration sets alpha exactly, whatever the frame timing.
			float time = 0;
			float startAlpha = group.alpha;
			float endAlpha = fadeIn ? 1 : 0;

			while (time < fadeDuration)
			{
				group.alpha = Mathf.Lerp(startAlpha, endAlpha, (time / fadeDuration));

				time += Time.deltaTime;

				yield return null;
			}

			group.alpha = endAlpha;

			if (callback != null)
			{
				callback();
			}
		}
		/// <summary>
		/// Animation that moves to the current page.
		/// </summary>
		/// <param name="callback">Action that is called after the page audio was set.</param>
		private IEnumerator GoToCurPage(Action callback = null)
		{
			yield return StartCoroutine(Fade(pagePair, false));

			// Clamping keeps taps and automatic turns inside pageData.
			pageIndex = Mathf.Clamp(pageIndex, 0, pageData.Length - 1);

			// Seeking the narration keeps it in step with pages turned by hand.
			audioSource.time = pageData[pageIndex].audioOffset;
			
			// A book closed during the fade stays silent.
			if (isPlaying && !audioSource.isPlaying)
			{
				audioSource.Play();
			}
			
			// Fades toward zero from zero, which works only as a short wait before the sprites are
			// swapped.
			StartCoroutine(Fade(pagePair, false, () => OnPageFlip()));

			if (callback != null)
			{
				callback();
			}
		}
		/// <summary>
		/// Shows the sprites of the current page pair.
		/// </summary>
		private void OnPageFlip()
		{
			var data = pageData[pageIndex];

			rightPage.sprite = data.rightPage;
			leftPage.sprite = data.leftPage;
			// A page pair without a left sprite hides the left image instead of drawing it blank.
			leftPage.enabled = leftPage.sprite;

			StartCoroutine(Fade(pagePair, true, () =>
			{
				btnNext.interactable = true;
				btnPrev.interactable = true;
			}));
		}
		#endregion

		/// <summary>
		/// Sets the next time position for skipping sound (of narrator) after playing.
		/// </summary>
		private void SetNextAudioOffset()
		{
			var nextPage = pageIndex + 1;

			// The last page gets the sentinel, so the narration ends without an automatic turn.
			if (nextPage > 0 && nextPage < pageData.Length)
			{
				nextAudioOffset = pageData[nextPage].audioOffset;
			}
			else 
			{
				nextAudioOffset = Int32.MaxValue-1;
			}
		}

		private void InitIntroButton()
		{
			btnIntro.gameObject.SetActive(true);
			btnIntro.onClick.AddListener(() =>
			{
				Show();
			});
		}

		public void ActiveNextAndPrevButtonsIfNeeded()
		{
			btnPrev.gameObject.SetActive(pageIndex > 0);
			btnNext.gameObject.SetActive(pageIndex < pageData.Length - 1);
		}

		public void OnBackButtonClicked()
		{
			Hide();
		}

		[Serializable]
		public struct PagePairData
		{
			public Sprite rightPage;
			public Sprite leftPage;
			public float audioOffset;
		}
	}
}
