using System;
using System.Collections;
using UnityEngine;

namespace KidsApp.Core.Transitions
{
	/// <summary>
	/// A move that cross-fades two sprites along transitionCurve: begin fades out while end fades
	/// in. Both renderers must sit under this object, so the move carries and hides them.
	/// </summary>
	public class FadeTransition : MoveTransition
	{
		#region Variables
		public SpriteRenderer begin;
		public SpriteRenderer end;
		#endregion

		/// <summary>
		/// A null endSprite leaves only the begin sprite, which just fades out.
		/// </summary>
		public void StartTransition(Sprite beginSprite, Color beginTint, Sprite endSprite, Color endTint, Vector3 startPos, Vector3 endPos, Action callback)
		{
			begin.sprite = beginSprite;
			begin.color = beginTint;
			end.sprite = endSprite;
			end.color = endTint;
			StartTransition(startPos, endPos, callback);
		}

		protected override IEnumerator PlayTransition(Vector3 startPos, Vector3 endPos, Action callback)
		{
			Color beginColor = begin.color, endColor = end.color;
			// The colours are put back once the move has hidden this object, before the callback,
			// so the next transition starts from them again.
			IEnumerator move = base.PlayTransition(startPos, endPos, () =>
			{
				begin.color = beginColor;
				end.color = endColor;
				if (callback != null)
					callback();
			});

			// The curve is sampled at the same elapsed time as the move samples it in each frame.
			float transTime = 0;
			while (move.MoveNext())
			{
				Fade(beginColor, endColor, transitionCurve.Evaluate(transTime));
				transTime += Time.deltaTime;

				yield return move.Current;
			}
		}

		private void Fade(Color beginColor, Color endColor, float t)
		{
			beginColor.a *= 1 - t;
			endColor.a *= t;
			begin.color = beginColor;
			end.color = endColor;
		}
	}
}
