/*
 * Serializable pair of an enabled flag and a Color value, filled by the constructor.
 */
using UnityEngine;

namespace Sh.Tools
{
	[System.Serializable]
	public class ColorToggleProperty 
	{
		public bool enabled;
		public Color value;
		
		public ColorToggleProperty (bool enabled, Color value)
		{		
			this.enabled = enabled;
			this.value = value;
		}
	}
}
