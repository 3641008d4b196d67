// A plain stand-in for the Unity engine, written from the game's calls: an Animator with bool,
// float, int and trigger parameters, and the named states that the host gives it, each entered when
// its parameter condition comes true, lasting its length in scaled time and sending its end message.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name;
		public float length { get; internal set; }
		public float normalizedTime { get; internal set; }
		public bool loop { get; internal set; }
		public bool IsName(string stateName) { return name == stateName; }
	}

	/// <summary>Legacy animation state, read by the game's duration helper.</summary>
	public class AnimationState
	{
		public float length;
		public float speed = 1f;
	}

	public class Animator : Behaviour
	{
		class State
		{
			public string name, when, endMessage, next;
			public float length;
			public bool loop;
		}

		public float speed = 1f;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<string, bool> seen = new Dictionary<string, bool>();
		readonly HashSet<string> triggers = new HashSet<string>();
		List<State> states = new List<State>();
		State current;
		float stateTime;
		bool endSent;

		/// <summary>
		/// Host call: a state entered when its condition comes true ("Name": a trigger set or a bool
		/// turned on; "!Name": a bool turned off; null: the default state). A state that does not loop
		/// stays at its end, or goes on to next; endMessage is sent to this object at each end.
		/// </summary>
		public void AddState(string name, float length, bool loop = false, string when = null, string endMessage = null, string next = null)
		{
			var s = new State { name = name, length = length, loop = loop, when = when, endMessage = endMessage, next = next };
			states.Add(s);
			if (when == null && current == null) Enter(s);
		}

		void Enter(State s)
		{
			current = s;
			stateTime = 0;
			endSent = false;
		}

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetTrigger(string name) { triggers.Add(name); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (current == null) return new AnimatorStateInfo { name = "", normalizedTime = 1 };
			return new AnimatorStateInfo
			{
				name = current.name,
				length = current.length,
				loop = current.loop,
				normalizedTime = current.length > 0 ? stateTime / current.length : 1
			};
		}

		bool Holds(string when)
		{
			bool off = when.StartsWith("!");
			var key = off ? when.Substring(1) : when;
			if (!off && triggers.Contains(key)) return true;
			bool was;
			seen.TryGetValue(key, out was);
			return GetBool(key) != off && was == off;
		}

		internal override void EngineUpdate()
		{
			var next = states.FirstOrDefault(s => s.when != null && s != current && Holds(s.when));
			foreach (var key in parameters.Keys.Where(k => parameters[k] is bool).ToArray())
				seen[key] = GetBool(key);
			if (next != null)
			{
				triggers.Remove(next.when);
				Enter(next);
			}
			if (current == null || current.length <= 0) return;
			stateTime += Time.deltaTime * speed;
			if (current.loop)
			{
				while (stateTime >= current.length && current.length > 0)
				{
					stateTime -= current.length;
					End(current);
				}
			}
			else if (stateTime >= current.length && !endSent)
			{
				endSent = true;
				var ended = current;
				if (ended.next != null) Enter(states.First(s => s.name == ended.next));
				End(ended);
			}
		}

		void End(State s)
		{
			if (s.endMessage != null) SendMessage(s.endMessage, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>What the state's clip would show: a state entered by a condition is named, unless it is a still pose; a looping one shows its float parameters.</summary>
		internal override string Look()
		{
			var parts = parameters.Where(p => p.Value is float && current != null && current.loop).Select(p => p.Key + " " + ((float)p.Value).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)).ToList();
			if (current != null && current.when != null && current.length > 0) parts.Insert(0, "animation " + current.name);
			return parts.Count > 0 ? string.Join(", ", parts) : null;
		}

		internal override void CopyEngineState(Component copy, Dictionary<object, object> map)
		{
			var a = (Animator)copy;
			a.states = states;
			a.current = current;
		}
	}
}
