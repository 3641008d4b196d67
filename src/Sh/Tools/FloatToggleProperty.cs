/*
 * Serializable pair of an enabled flag and a float value, filled by the constructor.
 */
using UnityEngine;

namespace Sh.Tools
{
	[System.Serializable]
	public class FloatToggleProperty 
	{
		public bool enabled;
		public float value;
		
		public FloatToggleProperty (bool enabled, float value)
		{		
			this.enabled = enabled;
			this.value = value;
		}
	}
}
