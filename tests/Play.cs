using System.Linq;
using System.Reflection;
using KidsApp.Example;
using Sh.Tools;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace KidsApp.Tests
{
	/// <summary>Starts each test from a fresh install: no objects, no stored prefs, no click locks.</summary>
	public static class Play
	{
		public static void Start(string scene = null)
		{
			Host.Reset();
			Host.Output = null;
			Selectable.ResetLockClick();
			foreach (var f in typeof(StoreManager).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				var field = f.GetValue(null);
				if (!f.Name.StartsWith("FIELD_") || f.Name == "FIELD_VERSION") continue;
				var type = field.GetType();
				type.GetProperty("Value").SetValue(field, type.GetProperty("DefValue").GetValue(field));
				type.GetMethod("Save").Invoke(field, null);
			}
			PlayerPrefs.DeleteAll();
			var street = typeof(Core.MainStreet.HomeManager);
			street.GetField("isStartUp", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
			street.GetField("lastStageName", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Scenes.Register();
			if (scene != null) Host.LoadScene(scene);
		}

		/// <summary>True when the clip has started since the test began.</summary>
		public static bool Sounded(string clip) { return Host.Lines.Contains("♪ " + clip); }

		/// <summary>True when the look has this line.</summary>
		public static bool Shows(string line) { return Host.Describe().Split('\n').Any(l => l.Trim() == line); }
	}
}
