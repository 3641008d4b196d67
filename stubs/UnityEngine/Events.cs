// A plain stand-in for the Unity engine, written from the game's calls: UnityEvent and its listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Events keep only runtime delegates, run in the order added; unlike Unity's, they have no
	/// persistent listeners and no RemoveListener.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase CloneEvent();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			foreach (var l in listeners.ToArray())
				l();
		}

		internal override UnityEventBase CloneEvent()
		{
			var e = (UnityEvent)Activator.CreateInstance(GetType(), true);
			e.listeners.AddRange(listeners);
			return e;
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (var l in listeners.ToArray())
				l(arg0);
		}

		internal override UnityEventBase CloneEvent()
		{
			var e = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
			e.listeners.AddRange(listeners);
			return e;
		}
	}
}
