// Stand-in for the Unity engine's player loop (not a rebuild): frames, scenes, messages, coroutines, cloning; the host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<Routine> routines = new List<Routine>();
		static List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static string pendingScene;
		static bool loading;
		public static string sceneName;
		public static event Action onFrame, onStarted;

		class Routine
		{
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public string name;
			public double wakeAt;
			public int wakeFrame;
			public bool done;
		}

		public static void Reset()
		{
			objects.Clear();
			scenes.Clear();
			routines.Clear();
			doomed.Clear();
			touching.Clear();
			pendingScene = sceneName = null;
			onFrame = onStarted = null;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static GameObject MakePrefab(GameObject root)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.isPrefab = true;
				objects.Remove(t.gameObject);
			}
			return root;
		}

		public static void Build(Action build)
		{
			loading = true;
			try { build(); }
			finally { loading = false; }
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null)
					AwakeTree(go);
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray())
				DestroyNow(go);
			routines.Clear();
			touching.Clear();
			sceneName = name;
			Build(scenes[name]);
			StartPass();
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		/// <summary>
		/// Only Update is called each frame, while Unity also runs FixedUpdate and LateUpdate,
		/// which are never called here.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			StartPass();
			onFrame?.Invoke();
			StartPass();
			onStarted?.Invoke();
			Physics.Triggers(touching);
			List<MonoBehaviour> scripts = Scripts();
			foreach (MonoBehaviour mb in scripts)
				if (mb.enabled && mb.started && mb.gameObject.activeInHierarchy && !mb.destroyed)
					Call(mb, "Update", null);
			foreach (Routine r in routines.ToArray())
			{
				if (!r.done && (!r.owner || !r.owner.gameObject.activeInHierarchy))
					r.done = true;
				if (!r.done && Time.time >= r.wakeAt - 1e-4 && Time.frameCount >= r.wakeFrame)
					Advance(r);
			}
			routines.RemoveAll(r => r.done);
			Input.EndFrame();
			foreach (KeyValuePair<Object, double> d in doomed.ToArray())
				if (d.Value <= Time.time + 1e-4)
				{
					doomed.Remove(d);
					DestroyNow(d.Key);
				}
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
		}

		static void StartPass()
		{
			foreach (MonoBehaviour mb in Scripts())
				if (mb.enabled && !mb.started && mb.gameObject.activeInHierarchy && !mb.destroyed)
				{
					mb.started = true;
					Call(mb, "Start", null);
				}
		}

		static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb)
						list.Add(mb);
			return list;
		}

		internal static void AwakeTree(GameObject go)
		{
			if (loading || !go.activeInHierarchy)
				return;
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
				if (!mb.awoken)
				{
					mb.awoken = true;
					Call(mb, "Awake", null);
				}
		}

		static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo[] cached))
				return cached;
			List<MethodInfo> found = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
			return methods[(type, name)] = found.ToArray();
		}

		public static object Call(MonoBehaviour mb, string method, object arg)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), method))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length > 1 || ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
					continue;
				return Invoke(mb, m, ps.Length == 0 ? null : new object[] { arg });
			}
			return null;
		}

		public static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " at " + mb.GetType().Name + "." + m.Name + "\n" + e.InnerException.StackTrace?.Split('\n')[0]);
				return null;
			}
		}

		public static bool Send(GameObject go, string method, object arg)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && Methods(mb.GetType(), method).Length > 0)
				{
					received = true;
					Call(mb, method, arg);
				}
			return received;
		}

		public static void Broadcast(string method, object arg)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					Send(go, method, arg);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e, string name)
		{
			Routine r = new Routine { owner = owner, name = name };
			r.stack.Push(e);
			routines.Add(r);
			Advance(r);
			return new Coroutine();
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Routine r in routines)
				if (r.owner == owner && r.name == name)
					r.done = true;
		}

		static void Advance(Routine r)
		{
			while (!r.done && r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogError(e.GetType().Name + ": " + e.Message + " in a coroutine of " + r.owner.GetType().Name);
					break;
				}
				if (r.done)
					return;
				if (!more)
				{
					r.stack.Pop();
					continue;
				}
				if (top.Current is IEnumerator inner)
				{
					r.stack.Push(inner);
					continue;
				}
				// Any yield other than WaitForSeconds or a nested enumerator resumes on the next
				// frame, so WaitForEndOfFrame acts like a yield of null here.
				r.wakeAt = top.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
				r.wakeFrame = Time.frameCount + 1;
				return;
			}
			r.done = true;
		}

		internal static void Destroy(Object o, float delay)
		{
			if (o)
				doomed.Add(new KeyValuePair<Object, double>(o, Time.time + delay));
		}

		/// <summary>
		/// No OnDisable or OnDestroy message is sent, unlike Unity, which sends both when an object
		/// is destroyed.
		/// </summary>
		static void DestroyNow(Object o)
		{
			if (!o)
				return;
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				go.transform.SetParent(null, false);
				objects.Remove(go);
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			else if (o is Component c)
				c.gameObject.components.Remove(c);
			o.destroyed = true;
		}

		public static Object Clone(Object original, Vector3? position, Quaternion? rotation, bool awake)
		{
			GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasLoading = loading;
			loading = true;
			GameObject clone = CloneTree(source, null, map);
			loading = wasLoading;
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			clone.name = source.name + "(Clone)";
			if (position.HasValue)
				clone.transform.position = position.Value;
			if (rotation.HasValue)
				clone.transform.rotation = rotation.Value;
			if (awake)
				AwakeTree(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			go.transform.SetParent(parent, false);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
				if (!(c is Transform))
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.gameObject = go;
					go.components.Add(copy);
					map[c] = copy;
				}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Serializable(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray)
				return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			object instance = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
			CopyFields(value, instance, map);
			return instance;
		}
	}
}
