using System;
using System.Collections;
using Sh.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace KidsApp.UI.Dialogs
{
	[RequireComponent(typeof (Animator))]
	public class DifficultyDialog : MonoBehaviour
	{
		/// <summary>
		/// Value of the DifficultyId field in case if difficulty is set to easy.
		/// </summary>
		public const int DIFFICULTY_EASY = 0;
		/// <summary>
		/// Value of the DifficultyId field in case if difficulty is set to hard.
		/// </summary>
		public const int DIFFICULTY_HARD = 1;
		/// <summary>
		/// References Button components.
		/// </summary>
		public Button[] buttons;
		/// <summary>
		/// Unity event that will be called after hide animation was completed.
		/// </summary>
		public UnityEvent onHide;

		public FloatToggleProperty autoStartUpDelay =
			new FloatToggleProperty(true, 1);

		private Animator anim;

		/// <summary>
		/// SelectedDifficultyId is set to -1 only after the delay, so a choice made during the wait
		/// would be overwritten.
		/// </summary>
		private IEnumerator Start()
		{
			// initialization
			anim = GetComponent<Animator>();

			// auto start
			if (autoStartUpDelay.enabled)
			{
				yield return new WaitForSeconds(autoStartUpDelay.value);
				ShowDialog();
			}

			// set difficulty id
			SelectedDifficultyId = -1;
		}

		private void Update()
		{
			var currState = anim.GetCurrentAnimatorStateInfo(0);
			// Buttons turn interactable only once the show animation has fully played
			// (normalizedTime reaches 1), so taps during a transition are ignored.
			var enableButtons = currState.IsName("ShowDifficultyDialog")
			                    && currState.normalizedTime >= 1;

			Array.ForEach(buttons, (b) => b.interactable = enableButtons);
		}

		#region public functions

		/// <summary>Property that holds difficulty id value.</summary>
		public int SelectedDifficultyId { get; private set; }

		/// <summary>Start showing animation that shows the dialog.</summary>
		public void ShowDialog()
		{
			anim.SetBool("ShowDialog", true);
		}

		/// <summary>Start showing animation that hides the dialog.</summary>
		public void HideDialog()
		{
			anim.SetBool("ShowDialog", false);
		}

		/// <summary>
		/// Callback is called when player made choice.
		/// Should be connected in the inspector.
		/// </summary>
		/// <param name="id">Any of the DIFFICULTY constant values.</param>
		public void OnSelect(int id)
		{
			// The id is stored before hiding, so onHide listeners can read the choice.
			SelectedDifficultyId = id;
			HideDialog();
		}

		/// <summary>
		/// Callback is called when hide animation was finished.
		/// Should be connected in the inspector.
		/// </summary>
		public void OnHide()
		{
			onHide.Invoke();
		}

		#endregion
	}
}
