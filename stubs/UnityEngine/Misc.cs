// A plain stand-in for the Unity engine, written from the game's calls: time, input, logs,
// PlayerPrefs, resources, scenes, attributes and the editor-only calls that keep the value set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime, unscaledDeltaTime;
		public static float timeScale = 1f, fixedDeltaTime = 0.02f;
		public static int frameCount;

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}

	public enum KeyCode { F1, F2 }

	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static readonly HashSet<string> toPress = new HashSet<string>(), toRelease = new HashSet<string>();

		public static Vector3 mousePosition;

		internal static void Press(string id) { toPress.Add(id); }
		internal static void Release(string id) { toRelease.Add(id); }

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (var id in toPress) { down.Add(id); held.Add(id); }
			foreach (var id in toRelease) { up.Add(id); held.Remove(id); }
			toPress.Clear();
			toRelease.Clear();
		}

		internal static void Reset()
		{
			held.Clear(); down.Clear(); up.Clear(); toPress.Clear(); toRelease.Clear();
			mousePosition = Vector3.zero;
		}

		public static bool GetMouseButton(int button) { return held.Contains("mouse" + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse" + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains("mouse" + button); }
		public static bool GetButtonDown(string name) { return down.Contains("button:" + name); }
		public static bool GetButtonUp(string name) { return up.Contains("button:" + name); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains("key:" + key); }
		public static bool anyKey { get { return held.Count > 0; } }
	}

	public static class Debug
	{
		public static void Log(object message, Object context = null) { Host.Print(Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void LogWarning(object message, Object context = null) { Host.Print("warning: " + message); }
		public static void LogError(object message, Object context = null) { Host.Print("error: " + message); }
		public static void LogException(Exception e) { Host.Print("exception: " + e); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		/// <summary>Host setting: where the prefs are kept between runs; null keeps them in memory only.</summary>
		public static string FilePath;

		static T Get<T>(string key, T def)
		{
			object v;
			return prefs.TryGetValue(key, out v) && v is T ? (T)v : def;
		}

		static void Set(string key, object value)
		{
			prefs[key] = value;
			// Each Set rewrites the whole file at FilePath at once, whereas Unity writes its prefs
			// to disk only on Save or when the application quits.
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		/// <summary>
		/// Only the keys in memory are cleared; the file at FilePath keeps them until the next Set
		/// rewrites it, whereas Unity's DeleteAll removes them from its stored prefs too.
		/// </summary>
		public static void DeleteAll() { prefs.Clear(); }

		public static void Save()
		{
			if (FilePath == null) return;
			File.WriteAllLines(FilePath, prefs.Select(p => string.Join("\t", p.Key, p.Value.GetType().Name,
				Convert.ToString(p.Value, CultureInfo.InvariantCulture).Replace("\n", " "))));
		}

		/// <summary>Host call: reads the prefs kept in FilePath, if it exists.</summary>
		public static void Load()
		{
			if (FilePath == null || !File.Exists(FilePath)) return;
			foreach (var line in File.ReadAllLines(FilePath))
			{
				var p = line.Split('\t');
				if (p.Length < 3) continue;
				var value = string.Join("\t", p.Skip(2));
				prefs[p[0]] = p[1] == "Int32" ? int.Parse(value, CultureInfo.InvariantCulture)
					: p[1] == "Single" ? (object)float.Parse(value, CultureInfo.InvariantCulture) : value;
			}
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			Object o;
			return assets.TryGetValue(path, out o) ? o as T : null;
		}

		public static Object Load(string path) { return Load<Object>(path); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// This stub reports every operation as finished at once, whereas Unity's
		/// UnloadUnusedAssets finishes over later frames.
		/// </summary>
		public bool isDone { get { return true; } }
	}

	public static class Application
	{
		/// <summary>
		/// This stub only raises a flag for the host, whereas a Unity player shuts down.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height stay 1280 by 720 whatever SetResolution is given, whereas Unity's
		/// Screen size follows the resolution that is set.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout;

		public static Resolution[] resolutions
		{
			get
			{
				return new[] { new Resolution { width = 800, height = 600, refreshRate = 60 },
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
			}
		}

		public static Resolution currentResolution = new Resolution { width = 1280, height = 720, refreshRate = 60 };

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
		{
			// The fullscreen argument is ignored here, unlike Unity, which switches the window
			// mode.
			currentResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = index; }
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		internal static Texture2D texture;
		public static void SetCursor(Texture2D tex, Vector2 hotspot, CursorMode cursorMode) { texture = tex; }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		/// <summary>
		/// The Gizmos and GUILayout calls draw nothing in this stub, whereas Unity draws them in
		/// the scene view or on screen.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	public static class Profiler
	{
		public static bool enabled, enableBinaryLog;
		public static string logFile;
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUILayout
	{
		public static void Label(string text, GUIStyle style) { }
	}

	public enum TransparencySortMode { Default, Perspective, Orthographic }
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public abstract class PropertyAttribute : Attribute { }

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	public class HeaderAttribute : PropertyAttribute
	{
		public HeaderAttribute(string header) { }
	}

	public class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute() { }
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute(float min, float max) { }
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}

namespace UnityEngine.Assertions
{
	/// <summary>Held for the game's using lines; nothing calls it.</summary>
	public static class Assert { }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static Scene active = new Scene { name = "" };

		internal static void Register(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		internal static void Reset()
		{
			scenes.Clear();
			active = new Scene { name = "" };
		}

		public static Scene GetActiveScene() { return active; }

		/// <summary>The scene is replaced at the end of the frame.</summary>
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
		public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }

		internal static void Load(object scene)
		{
			int index = scene is int ? (int)scene : scenes.FindIndex(s => s.Key == (string)scene);
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			Engine.Clear();
			active = new Scene { name = scenes[index].Key };
			Host.Print("scene: " + active.name);
			Engine.Build(scenes[index].Value);
			foreach (var m in Engine.ActiveComponents().OfType<MonoBehaviour>().ToArray())
				if (Engine.Has(m, "OnLevelWasLoaded")) Engine.Call(m, "OnLevelWasLoaded", index, true);
		}
	}
}
