using System;
using Sh.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace KidsApp.Example
{
	/// <summary>
	/// Small builders for scene objects in their plainest form: art is a blank placeholder sprite
	/// named after its object, sounds are silent clips of a length.
	/// </summary>
	public static class Make
	{
		public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
		{
			return Obj(name, parent, x, y).AddComponent<T>();
		}

		public static GameObject Ui(string name, Transform parent)
		{
			var go = new GameObject(name, typeof(RectTransform));
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		public static Button Button(string name, Transform parent, UnityAction onClick = null)
		{
			var b = Ui(name, parent).AddComponent<Button>();
			b.gameObject.AddComponent<Image>().sprite = Host.Sprite(name);
			if (onClick != null) b.onClick.AddListener(onClick);
			return b;
		}

		public static Text Text(string name, Transform parent, string text = "")
		{
			var t = Ui(name, parent).AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static Image Image(string name, Transform parent)
		{
			var i = Ui(name, parent).AddComponent<Image>();
			i.sprite = Host.Sprite(name);
			return i;
		}

		public static Slider Slider(string name, Transform parent, float value)
		{
			var s = Ui(name, parent).AddComponent<Slider>();
			s.value = value;
			return s;
		}

		public static SpriteRenderer Sprite(string name, Transform parent = null, float x = 0, float y = 0)
		{
			var r = Add<SpriteRenderer>(name, parent, x, y);
			r.sprite = Host.Sprite(name);
			return r;
		}

		/// <summary>A sprite with a box collider and a Selectable, as the game's clickable things are.</summary>
		public static Selectable Clickable(string name, Transform parent = null, float x = 0, float y = 0, float width = 1, float height = 1)
		{
			return Clickable<Selectable>(name, parent, x, y, width, height);
		}

		/// <summary>A sprite with a box collider and a Selectable of that type (a BodyPart, say) that tints it.</summary>
		public static T Clickable<T>(string name, Transform parent, float x, float y, float width, float height) where T : Selectable
		{
			var r = Sprite(name, parent, x, y);
			r.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
			var s = r.gameObject.AddComponent<T>();
			s.spriteRenderer = r;
			return s;
		}

		public static AudioSource Audio(GameObject go, AudioClip clip = null)
		{
			var a = go.AddComponent<AudioSource>();
			a.clip = clip;
			return a;
		}

		public static AudioClip Clip(string name, float seconds = 1f) { return Host.Clip(name, seconds); }

		public static AudioClip[] Clips(params string[] names) { return Array.ConvertAll(names, n => Clip(n)); }

		/// <summary>Idle, then Approve and Disapprove on their triggers, each ending with the message that unlocks clicks.</summary>
		public static Animator ApproveStates(Animator anim)
		{
			anim.AddState("Idle", 0);
			anim.AddState("Approve", 1f, false, "Approve", "OnApproveAnimCompleted", "Idle");
			anim.AddState("Disapprove", 1f, false, "Disapprove", "OnDisapproveAnimCompleted", "Idle");
			return anim;
		}

		/// <summary>A Show state entered on its trigger, ending with the message given (a stopwatch's StartTiming, say).</summary>
		public static Animator ShowState(Animator anim, float length, string endMessage = null)
		{
			anim.AddState("Show", length, false, "Show", endMessage);
			return anim;
		}

		/// <summary>A dialog's show state, under the name its script checks, while ShowDialog is on; then Hide, ending with OnHide.</summary>
		public static Animator DialogStates(Animator anim, string showState)
		{
			anim.AddState(showState, 0.5f, false, "ShowDialog");
			anim.AddState("Hide", 0.5f, false, "!ShowDialog", "OnHide");
			return anim;
		}

		/// <summary>A looping Blink state, on from the start as the Blink bool is, left for a still pose once the bool is off.</summary>
		public static Animator BlinkStates(Animator anim)
		{
			anim.AddState("Blink", 0.5f, true, "Blink");
			anim.AddState("Steady", 0, false, "!Blink");
			anim.SetBool("Blink", true);
			return anim;
		}

		/// <summary>A curve from 0 to 1 over the seconds given.</summary>
		public static AnimationCurve Curve(float seconds) { return AnimationCurve.Linear(0, 0, seconds, 1); }
	}
}
