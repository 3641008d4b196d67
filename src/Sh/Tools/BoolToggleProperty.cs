/*
 * Serializable pair of an enabled flag and a bool value, filled by the constructor.
 */
using UnityEngine;

namespace Sh.Tools
{
	[System.Serializable]
	public class BoolToggleProperty 
	{
		public bool enabled;
		public bool value;
		
		public BoolToggleProperty (bool enabled, bool value)
		{
			this.enabled = enabled;
			this.value = value;
		}
	}
}
