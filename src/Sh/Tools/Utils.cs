using UnityEngine;

namespace Sh.Tools
{
	public static class Utils
	{
		public const bool PRINT_DEBUG_INFO = false;

		/// <summary>
		/// Checks is object is not null.
		/// </summary>
		/// <typeparam name="T">Type of object. Should be derived from Object.</typeparam>
		/// <param name="obj">Object to check.</param>
		/// <param name="objName">Object name.</param>
		/// <param name="host">Host object.</param>
		/// <param name="hostName">Host object name.</param>
		/// <returns>True if object is not null.</returns>
		public static bool CheckNotNull<T>(T obj, string objName, Object host = null, string hostName = null)
			where T : Object
		{
			// Unity's overloaded == also treats a destroyed object as null here.
			if (obj == null)
			{
				return false;
			}
			return true;
		}

		public static float GetAnimDuration(AnimationState animState)
		{
			// A speed of 0 gives infinity; a negative speed gives a negative duration.
			return animState.length / animState.speed;
		}

		public static float GetAnimDuration(params AnimationState[] animStates)
		{
			float res = 0;

			foreach (var animState in animStates)
			{
				res += GetAnimDuration(animState);
			}

			return res;
		}

		/// <summary>
		/// Tolerance is relative to the larger magnitude but never below precision: 100 and 109
		/// match at 0.1 (9 &lt; 10), and so do 0 and 0.05.
		/// </summary>
		public static bool Approximately(float a, float b, float precision = 0.1f)
		{
			return Mathf.Abs(b - a) < Mathf.Max(
				precision*Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)),
				precision);
		}

		public static void GizmoRect(Rect r, Color c)
		{
			Color initialColor = Gizmos.color;
			Gizmos.color = c;

			// Lines join the corners in the order tl, br, tr, bl, so the outline crosses from
			// corner to corner rather than forming a plain rectangle.
			Vector2 tl = new Vector2(r.xMin, r.yMax);
			Vector2 br = r.max;
			Vector2 bl = r.min;
			Vector2 tr = new Vector2(r.xMax, r.yMin);

			Gizmos.DrawLine(tl, br);
			Gizmos.DrawLine(br, tr);
			Gizmos.DrawLine(tr, bl);
			Gizmos.DrawLine(bl, tl);

			Gizmos.color = initialColor;
		}

		#region Camera

		/// <summary>
		/// Call this once per frame with the same zoomVel and moveVel variables; SmoothDamp keeps
		/// its velocity in them between calls.
		/// </summary>
		public static void ZoomCamera(Camera camera, float targetZoomSize, Vector3 targetPosition,
			ref float zoomVel, ref Vector3 moveVel, float smoothTime)
		{
			var zoomSize = camera.orthographicSize;
			var cameraPos = camera.transform.position;

			zoomSize = Mathf.SmoothDamp(zoomSize, targetZoomSize,
				ref zoomVel, smoothTime);
			cameraPos = Vector3.SmoothDamp(cameraPos, targetPosition,
				ref moveVel, smoothTime);

			camera.orthographicSize = zoomSize;
			camera.transform.position = cameraPos;
		}

		#endregion

		#region Time

		public struct TimeState
		{
			public float timeScale;
			public float fixedDeltaTime;

			public TimeState(float timeScale, float fixedDeltaTime)
			{
				this.timeScale = timeScale;
				this.fixedDeltaTime = fixedDeltaTime;
			}
		}

		/// <summary>
		/// Time.timeScale euquals to value.
		/// Time.fixedDeltaTime euquals to value multiplied by initial Time.fixedDeltaTime.
		/// </summary>
		/// <param name="value">Value to set.</param>
		/// <param name="timeState">Initial time state.</param>
		public static void ScaleTime(float value, out TimeState timeState)
		{
			timeState = new TimeState(
				Time.timeScale,
				Time.fixedDeltaTime);

			Time.timeScale = value;
			// Keeps physics steps per game second steady: a scale of 0.5 with a step of 0.02 gives
			// 0.01.
			Time.fixedDeltaTime = value * timeState.fixedDeltaTime;
		}

		/// <summary>
		/// Pass the state captured by ScaleTime; scaling twice without resetting loses the first
		/// original.
		/// </summary>
		public static void ResetScaledTime(TimeState timeState)
		{
			Time.timeScale = timeState.timeScale;
			Time.fixedDeltaTime = timeState.fixedDeltaTime;
		}

		#endregion
	}
}
