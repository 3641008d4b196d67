// A plain stand-in for the Unity engine, written from the game's calls: the host's side, which the
// example program and the tests drive it with (scenes, assets, frames, clicks, keys, the screen).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 30f;

		/// <summary>Where log lines, sounds and scene loads are printed; null keeps them quiet.</summary>
		public static Action<string> Output;
		/// <summary>Every line printed since the last Reset.</summary>
		public static readonly List<string> Lines = new List<string>();
		public static bool QuitRequested { get; internal set; }

		static GameObject pressed;
		/// <summary>A button clicked: the event system presses it within the next frame, as a mouse click would.</summary>
		static UI.Button clicked;

		internal static void Print(string line)
		{
			Lines.Add(line);
			if (Output != null) Output(line);
		}

		/// <summary>Drops every object, scene, asset, stored pref and input state, and sets time back to zero.</summary>
		public static void Reset()
		{
			Engine.Reset();
			SceneManager.Reset();
			Resources.assets.Clear();
			PlayerPrefs.DeleteAll();
			Input.Reset();
			Time.Reset();
			Random.InitState(1);
			Lines.Clear();
			QuitRequested = false;
			pressed = null;
			clicked = null;
		}

		public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }
		public static void RegisterAsset(string name, Object asset) { asset.name = name; Resources.assets[name] = asset; }

		/// <summary>Makes objects as a scene load does: Awake and OnEnable run once the whole build is done.</summary>
		public static void Build(Action build) { Engine.Build(build); }

		public static void LoadScene(string name)
		{
			SceneManager.LoadScene(name);
			Step();
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames && !QuitRequested; i++)
				Engine.Frame();
		}

		public static void Run(float seconds)
		{
			Step(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));
		}

		public static Sprite Sprite(string name) { return new Sprite { name = name }; }

		public static AudioClip Clip(string name, float seconds)
		{
			return AudioClip.Create(name, Mathf.RoundToInt(seconds * 44100), 1, 44100, false);
		}

		public static Texture2D CursorTexture { get { return Cursor.texture; } }

		/// <summary>The active object of that name, or null.</summary>
		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
		}

		public static bool Click(string name)
		{
			var go = Find(name);
			if (go == null) return false;
			Click(go);
			return true;
		}

		/// <summary>
		/// A Button is pressed when it is interactable; any other object is clicked with the mouse
		/// on its screen point, pressed in one frame and released in the next.
		/// </summary>
		public static void Click(GameObject go)
		{
			var button = go.GetComponent<UI.Button>();
			if (button != null)
			{
				clicked = button;
				Step();
				return;
			}
			MouseDown(ScreenPoint(go));
			MouseUp();
		}

		/// <summary>Where the object stands on the screen: its collider's centre, or its position.</summary>
		public static Vector3 ScreenPoint(GameObject go)
		{
			var cam = Camera.main;
			var col = go.GetComponent<Collider2D>();
			var world = col != null ? (Vector3)col.Center : go.transform.position;
			return cam != null ? cam.WorldToScreenPoint(world) : world;
		}

		public static void MouseDown(Vector3 screenPoint)
		{
			Input.mousePosition = screenPoint;
			Input.Press("mouse0");
			Step();
		}

		public static void MouseMove(Vector3 screenPoint)
		{
			Input.mousePosition = screenPoint;
			Step();
		}

		public static void MouseUp()
		{
			Input.Release("mouse0");
			Step();
		}

		/// <summary>An input button such as Cancel or Jump: down in one frame, up in the next.</summary>
		public static void PressButton(string name)
		{
			Input.Press("button:" + name);
			Step();
			Input.Release("button:" + name);
			Step();
		}

		public static void PressKey(KeyCode key)
		{
			Input.Press("key:" + key);
			Step();
			Input.Release("key:" + key);
			Step();
		}

		static GameObject ObjectUnderMouse()
		{
			var cam = Camera.main;
			if (cam == null) return null;
			var hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			return hit.collider != null ? hit.collider.gameObject : null;
		}

		static void Execute<T>(GameObject go, Action<T> call) where T : class
		{
			for (var t = go != null ? go.transform : null; t != null; t = t.parent)
			{
				var handlers = t.gameObject.GetComponents<T>().Where(h => ((Behaviour)(object)h).isActiveAndEnabled).ToArray();
				if (handlers.Length == 0) continue;
				foreach (var h in handlers) call(h);
				return;
			}
		}

		/// <summary>Pointer events for the collider under the mouse, as the event system sends them.</summary>
		internal static void DispatchPointer()
		{
			var button = clicked;
			clicked = null;
			if (button != null && button.isActiveAndEnabled && button.IsInteractable())
				button.onClick.Invoke();
			if (Input.GetMouseButtonDown(0))
			{
				pressed = ObjectUnderMouse();
				Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(new PointerEventData(EventSystem.current)));
			}
			if (Input.GetMouseButtonUp(0))
			{
				var p = pressed;
				pressed = null;
				if (p == null) return;
				Execute<IPointerUpHandler>(p, h => h.OnPointerUp(new PointerEventData(EventSystem.current)));
				if (ObjectUnderMouse() == p)
					Execute<IPointerClickHandler>(p, h => h.OnPointerClick(new PointerEventData(EventSystem.current)));
			}
		}

		/// <summary>The scene's name, then each active object that shows something, a line each.</summary>
		public static string Describe()
		{
			var lines = new List<string> { "scene: " + SceneManager.GetActiveScene().name };
			foreach (var go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				var parts = go.components.Where(Engine.Enabled)
					.Select(c => c.Look()).Where(s => s != null).ToArray();
				if (parts.Length > 0) lines.Add("  " + go.name + ": " + string.Join(", ", parts));
			}
			return string.Join(Environment.NewLine, lines);
		}
	}
}
