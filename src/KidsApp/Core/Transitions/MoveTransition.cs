/*
 * Slides this object between two world positions, using a curve as the interpolation factor, then
 * hides it and reports completion through the callback first and the UnityEvent second.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace KidsApp.Core.Transitions
{
	public class MoveTransition : MonoBehaviour 
	{
		#region Variables
		public AnimationCurve transitionCurve;
		public UnityEvent onTransitionCompleted;
		public bool hideOnStartup = true;
		#endregion
		
		protected virtual void Start () 
		{
			if (hideOnStartup)
			{
				gameObject.SetActive(false);
			}
		}
	
		public void StartTransition(Vector3 startPos, Vector3 endPos, Action callback = null)
		{
			// The object must be active before StartCoroutine, since Unity does not run coroutines
			// on an inactive object, and Start may have hidden it.
			gameObject.SetActive(true);
			StartCoroutine(PlayTransition(startPos, endPos, callback));
		}
		
		protected virtual IEnumerator PlayTransition(Vector3 startPos, Vector3 endPos, Action callback)
		{
			Keyframe[] keys = transitionCurve.keys;
			// Duration is the span from the first to the last key, e.g. keys at 0 and 0.5 give
			// half a second.
			float duration = keys[keys.Length-1].time - keys[0].time;
			
			float transTime = 0;
			
			while(transTime < duration)
			{
				transform.position = Vector3.Lerp(startPos, endPos, transitionCurve.Evaluate(transTime));
				transTime += Time.deltaTime;
				
				yield return null;
			}
			
			// The loop can stop short of the final curve value, so the end position is set
			// explicitly.
			transform.position = endPos;
			gameObject.SetActive(false);
			
			if (callback != null)
				callback();
			
			onTransitionCompleted.Invoke();
		}
	}
}
