using System;

namespace Sh.Tools
{
	/// <summary>
	/// Pairs an optional string with a flag saying whether the inspector value applies.
	/// </summary>
	[Serializable]
	public class StringToggleProperty
	{
		/// <summary>
		/// If true Value field is enabled.
		/// </summary>
		public bool enabled;
		/// <summary>
		/// Property value.
		/// </summary>
		public string value;

        public StringToggleProperty(bool enabled, string value)
		{
			this.enabled = enabled;
			this.value = value;
		}
	}
}
