/*
 * Serializable pair of an enabled flag and a Unity object reference, filled by the constructor.
 */
using UnityEngine;

namespace Sh.Tools
{
	[System.Serializable]
	public class ObjectToggleProperty 
	{
		public bool enabled;
		public UnityEngine.Object value;
		
		public ObjectToggleProperty (bool enabled, UnityEngine.Object value)
		{		
			this.enabled = enabled;
			this.value = value;
		}
	}
}
