// A plain stand-in for the Unity engine, written from the game's calls: the player loop that runs
// the MonoBehaviours (lifecycle, coroutines, physics steps, messages, cloning, destroying, scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> delayedDestroy = new List<KeyValuePair<float, Object>>();
		internal static int loading;
		internal static object pendingScene;
		static float fixedTime;

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		#region Reflection

		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			var key = type.FullName + "/" + name;
			MethodInfo[] res;
			if (!methodCache.TryGetValue(key, out res))
			{
				var list = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
					list.AddRange(t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= 1
						&& !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
				methodCache[key] = res = list.ToArray();
			}
			return res;
		}

		internal static bool Has(Component c, string name) { return Methods(c.GetType(), name).Length > 0; }

		/// <summary>Calls the most derived method of that name, with the argument where it takes one.</summary>
		internal static object Call(Component c, string name, object arg = null, bool withArg = false)
		{
			var ms = Methods(c.GetType(), name);
			MethodInfo m = null;
			if (withArg)
				m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
			if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1);
			if (m == null) return null;
			try
			{
				return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		#endregion

		#region Lifecycle

		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (var child in root.transform.children.ToArray())
				foreach (var go in Tree(child.gameObject))
					yield return go;
		}

		internal static HashSet<GameObject> ActiveTree(GameObject root)
		{
			return new HashSet<GameObject>(Tree(root).Where(g => g.activeInHierarchy));
		}

		internal static void ActivityChanged(HashSet<GameObject> before, HashSet<GameObject> after)
		{
			foreach (var go in before.Where(g => !after.Contains(g)).ToArray())
			{
				coroutines.RemoveAll(c => c.owner.gameObject == go);
				foreach (var b in go.components.OfType<Behaviour>().ToArray())
					if (b.awoken && b.enabled) Call(b, "OnDisable");
			}
			if (loading > 0) return;
			foreach (var go in after.Where(g => !before.Contains(g)).ToArray())
				Awaken(go);
		}

		static void Awaken(GameObject go)
		{
			foreach (var b in go.components.OfType<Behaviour>().ToArray())
				AwakenOne(b);
		}

		static void AwakenOne(Behaviour b)
		{
			if (b.destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void ComponentAdded(Component c)
		{
			var b = c as Behaviour;
			if (b != null && loading == 0 && c.gameObject.activeInHierarchy) AwakenOne(b);
		}

		/// <summary>Runs the objects' creation as a scene load does: Awake and OnEnable only once all is made.</summary>
		internal static void Build(Action build)
		{
			loading++;
			var known = new HashSet<GameObject>(objects);
			try { build(); }
			finally { loading--; }
			if (loading > 0) return;
			foreach (var go in objects.Where(o => !known.Contains(o)).ToArray())
				if (go.activeInHierarchy) Awaken(go);
		}

		/// <summary>Not destroyed, and enabled where it can be switched off.</summary>
		internal static bool Enabled(Component c) { return !c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled); }

		internal static IEnumerable<Component> ActiveComponents()
		{
			return objects.ToArray().Where(o => o.activeInHierarchy).SelectMany(o => o.components.ToArray()).Where(c => !c.destroyed);
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return ActiveComponents().OfType<MonoBehaviour>().Where(m => m.enabled && m.awoken && m.started);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var pending = ActiveComponents().OfType<MonoBehaviour>().Where(m => m.enabled && m.awoken && !m.started).ToArray();
				if (pending.Length == 0) return;
				foreach (var m in pending)
				{
					if (m.started || !m.isActiveAndEnabled) continue;
					m.started = true;
					var r = Call(m, "Start") as IEnumerator;
					if (r != null) StartCoroutine(m, r);
				}
			}
		}

		static void Broadcast(string method, IEnumerable<MonoBehaviour> targets)
		{
			foreach (var m in targets.ToArray())
				if (m.isActiveAndEnabled && Has(m, method)) Call(m, method);
		}

		internal static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = Host.FrameTime;
			Time.deltaTime = Host.FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			RunStarts();

			fixedTime += Time.deltaTime;
			int steps = 0;
			float frameDelta = Time.deltaTime;
			// This stub cuts catch-up at 20 fixed steps per frame, while Unity bounds it through
			// Time.maximumDeltaTime instead.
			while (Time.timeScale > 0 && Time.fixedDeltaTime > 0 && fixedTime >= Time.fixedDeltaTime && steps++ < 20)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate", Running());
				Physics2D.Step(Time.fixedDeltaTime);
			}
			if (Time.timeScale == 0 || Time.fixedDeltaTime <= 0) fixedTime = 0;
			Time.deltaTime = frameDelta;

			Host.DispatchPointer();
			Broadcast("Update", Running());
			foreach (var c in ActiveComponents().Where(Enabled).ToArray())
				c.EngineUpdate();
			MovieTexture.Advance(Time.unscaledDeltaTime);
			RunInvokes();
			StepCoroutines();
			Broadcast("LateUpdate", Running());
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			foreach (var d in delayedDestroy.Where(d => d.Key <= Time.time).ToArray())
			{
				delayedDestroy.Remove(d);
				toDestroy.Add(d.Value);
			}
			while (toDestroy.Count > 0)
			{
				var o = toDestroy[0];
				toDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingScene != null)
			{
				var scene = pendingScene;
				pendingScene = null;
				SceneManagement.SceneManager.Load(scene);
			}
		}

		internal static void Destroy(Object o, float t)
		{
			if (!o) return;
			if (t > 0) delayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, o));
			else if (!toDestroy.Contains(o)) toDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null || o.destroyed) return;
			var go = o as GameObject;
			if (go != null)
			{
				foreach (var child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				bool wasActive = go.activeInHierarchy;
				foreach (var c in go.components.ToArray())
					DestroyComponent(c, wasActive);
				go.destroyed = true;
				go.transform.SetParent(null, true);
				objects.Remove(go);
				return;
			}
			var comp = o as Component;
			if (comp != null)
			{
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.components.Remove(comp);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			var b = c as Behaviour;
			if (b != null && b.awoken)
			{
				if (active && b.enabled) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			coroutines.RemoveAll(co => co.owner == c);
			invokes.RemoveAll(i => i.owner == c);
			c.destroyed = true;
		}

		internal static void Clear()
		{
			foreach (var go in objects.Where(o => o.transform.parent == null).ToArray())
				DestroyNow(go);
			toDestroy.Clear();
			delayedDestroy.Clear();
		}

		internal static void Reset()
		{
			Clear();
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingScene = null;
			fixedTime = 0;
			loading = 0;
		}

		#endregion

		#region Coroutines and messages

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, root = routine, lastFrame = Time.frameCount };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(c => c.owner == owner && which(c)).ToArray())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					co.stack.Clear();
				}
				if (!more)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.done = true;
						coroutines.Remove(co);
						return;
					}
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator && !(y is Coroutine))
				{
					co.stack.Push((IEnumerator)y);
					continue;
				}
				co.waitFor = y;
				var w = y as WaitForSeconds;
				if (w != null) co.resumeTime = Time.time + w.seconds;
				co.lastFrame = Time.frameCount;
				return;
			}
		}

		static void StepCoroutines()
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || co.lastFrame == Time.frameCount || !co.owner || !co.owner.gameObject.activeInHierarchy) continue;
				var w = co.waitFor;
				if (w is WaitForSeconds && Time.time < co.resumeTime) continue;
				var child = w as Coroutine;
				if (child != null && !child.done) continue;
				Advance(co);
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + delay });
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.Where(i => i.time <= Time.time).ToArray())
			{
				invokes.Remove(i);
				if (i.owner) Call(i.owner, i.method);
			}
		}

		internal static void SendMessage(GameObject go, string method, object arg, SendMessageOptions options, bool upwards)
		{
			bool received = false;
			for (var t = go.transform; t != null; t = upwards ? t.parent : null)
			{
				if (t.gameObject.activeInHierarchy)
					foreach (var c in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
						if (!c.destroyed && Has(c, method))
						{
							received = true;
							Call(c, method, arg, true);
						}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		#endregion

		#region Serializer

		static bool Serialized(FieldInfo f)
		{
			// Any public or [SerializeField] instance field counts here, whatever its type;
			// Unity's serializer also leaves out fields whose type it cannot serialize, such as
			// interfaces or multidimensional arrays.
			return !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Flags))
					if (Serialized(f)) yield return f;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string);
		}

		static object DefaultFor(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) return Activator.CreateInstance(t, true);
			if (t == typeof(AnimationCurve)) return new AnimationCurve();
			// Nested serializable classes are filled only five levels deep in this stub, where
			// Unity's serializer goes ten levels deep.
			if (IsSerializableClass(t) && depth < 5 && !t.IsAbstract)
			{
				var o = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
				Fill(o, depth + 1);
				return o;
			}
			return null;
		}

		static void Fill(object o, int depth)
		{
			foreach (var f in SerializedFields(o.GetType()))
				if (f.GetValue(o) == null)
					f.SetValue(o, DefaultFor(f.FieldType, depth));
		}

		internal static void FillSerializedDefaults(Component c) { Fill(c, 0); }

		#endregion

		#region Instantiate

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			var comp = original as Component;
			var go = comp != null ? comp.gameObject : original as GameObject;
			// Only GameObjects and Components can be cloned here, while Unity's Instantiate also
			// copies other objects such as ScriptableObjects and materials.
			if (go == null) throw new ArgumentException("Instantiate takes a GameObject or a Component");

			var map = new Dictionary<object, object>();
			GameObject copy = null;
			loading++;
			try
			{
				copy = CloneTree(go, map);
				copy.name = go.name + "(Clone)";
				map.Where(p => p.Key is Component).ToList().ForEach(p => CopyFields(p.Key, p.Value, map));
			}
			finally { loading--; }
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (loading == 0)
				foreach (var g in Tree(copy).ToArray())
					if (g.activeInHierarchy) Awaken(g);
			return comp != null ? (Object)map[comp] : copy;
		}

		static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
		{
			var copy = new GameObject(go.name, go.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			copy.tag = go.tag;
			copy.layer = go.layer;
			if (!go.activeSelf) copy.SetActive(false);
			map[go] = copy;
			map[go.transform] = copy.transform;
			go.transform.CopyTo(copy.transform);
			foreach (var c in go.components)
			{
				if (c is Transform || c.destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.Bind(copy);
				copy.components.Add(cc);
				map[c] = cc;
				if (c is Behaviour) ((Behaviour)cc).enabled = ((Behaviour)c).enabled;
			}
			foreach (var child in go.transform.children)
				CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map));
			var own = from as Component;
			if (own != null) own.CopyEngineState((Component)to, map);
		}

		internal static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			var t = v.GetType();
			if (v is UnityEventBase) return ((UnityEventBase)v).CloneEvent();
			if (t.IsArray)
			{
				var a = (Array)v;
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList && t.IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) n.Add(CopyValue(e, map));
				return n;
			}
			if (IsSerializableClass(t))
			{
				var n = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}

		#endregion
	}
}
