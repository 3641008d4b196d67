/*
 * Serializable pair of an enabled flag and an int value, filled by the constructor.
 */
using UnityEngine;

namespace Sh.Tools
{
	[System.Serializable]
	public class IntToggleProperty 
	{
		public bool enabled;
		public int value;
		
		public IntToggleProperty (bool enabled, int value)
		{
			this.enabled = enabled;
			this.value = value;
		}
	}
}
