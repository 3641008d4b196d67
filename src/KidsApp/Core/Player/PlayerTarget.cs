/*
 * Stores a stop point in local space, exposed in world space through this object's transform.
 */
using UnityEngine;

namespace KidsApp.Core.Player
{
	public class PlayerTarget : MonoBehaviour
	{
		public Vector2 stopPosition
		{
			get	
			{
				return transform.TransformPoint(localStopPosition);
			}
			set 
			{
				localStopPosition = transform.InverseTransformPoint(value);
			}
		}
		public Vector2 localStopPosition;

	}
}
