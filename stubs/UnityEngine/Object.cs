// Stand-in for the Unity engine (not a rebuild): objects, components, Unity's null, transforms and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = !a, bn = !b; return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && !this; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null, true); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, position, rotation, true); }
		public static void Destroy(Object o, float delay = 0f) { Engine.Destroy(o, delay); }
		/// <summary>
		/// Only components are searched, so asking for GameObject returns an empty array here,
		/// whereas Unity returns the active GameObjects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t && !c.destroyed)
							found.Add(t);
			return found.ToArray();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true, isPrefab;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !isPrefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value)
		{
			active = value;
			if (value)
				Engine.AwakeTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.AwakeTree(this);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(transform, found, includeInactive);
			return found.ToArray();
		}
		static void Collect<T>(Transform t, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.isPrefab)
				return;
			foreach (Component c in t.gameObject.components)
				if (c is T x && !c.destroyed)
					found.Add(x);
			foreach (Transform child in t.children)
				Collect(child, found, includeInactive);
		}

		/// <summary>
		/// The name is compared whole, so a slash-separated path matches only an object with that
		/// exact name, whereas Unity's Find walks such a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>
		/// Returns a bool here, where Unity's SendMessage returns nothing and by default logs an
		/// error when no component receives the message.
		/// </summary>
		public bool SendMessage(string method, object arg = null) { return Engine.Send(this, method, arg); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string method, object arg = null)
		{
			object routine = Engine.Call(this, method, arg);
			return routine == null ? null : Engine.StartCoroutine(this, (IEnumerator)routine, method);
		}
		public void StopCoroutine(string method) { Engine.StopCoroutines(this, method); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 p = position;
			Quaternion r = rotation;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
			}
		}

		/// <summary>
		/// Only the parents' positions and rotations are applied; a parent's localScale is ignored,
		/// whereas Unity scales a child's offset by its parents' scale.
		/// </summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string childName) { return children.Find(c => c.name == childName); }
	}

	public sealed class Coroutine { }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
