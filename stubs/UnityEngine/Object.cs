// Stand-in for Unity's Object, GameObject and Component: identity, destroyed-as-null, lookup, Instantiate and Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextId;
		[NonSerialized] internal int id = ++nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string _name = "";

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => _name;
		internal virtual void SetName(string value) { _name = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null)) return !Alive(b);
			if (ReferenceEquals(b, null)) return !Alive(a);
			return false;
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
		public override int GetHashCode() => id;

		// Destroyed at the end of the frame (or once t seconds of scaled time have passed).
		public static void Destroy(Object obj, float t = 0)
		{
			if (Alive(obj)) Engine.pendingDestroy.Add((obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.kept = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (T o in Engine.AllObjects<T>(false)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => new List<T>(Engine.AllObjects<T>(false)).ToArray();

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
	}

	public sealed class GameObject : Object
	{
		internal Transform _transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool kept;
		/// <summary>
		/// Any string is accepted as a tag, and CompareTag only compares text. Unity reports an
		/// error when a tag is set to, or compared with, a name that is not in its tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			_transform = rect ? new RectTransform() : new Transform();
			_transform.go = this;
			this.components.Add(_transform);
			Engine.objects.Add(this);
			_transform.Activate();
			foreach (Type t in components)
				if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && !destroyed && (_transform._parent == null || _transform._parent.go.activeInHierarchy);
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (value == _activeSelf || destroyed) return;
			Engine.ChangeActive(this, () => _activeSelf = value);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = AddRaw(type);
			c.Activate();
			return c;
		}

		internal Component AddRaw(Type type)
		{
			Engine.version++;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			foreach (GameObject g in _transform.Tree())
				if (includeInactive || g.activeInHierarchy)
					foreach (Component c in g.components) if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}

		// Finds an active object by name, or by a path of names ("Parent/Child"; a leading '/' means from a root).
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject g in Engine.objects)
			{
				if (g.destroyed || !g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
				Transform t = g._transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--) { t = t._parent; if (t == null || t.go.name != parts[i]) break; }
				if (i < 0 && (!name.StartsWith("/") || t._parent == null)) return g;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, live, queued;

		public GameObject gameObject => go;
		public Transform transform => go?._transform;
		public string tag { get => go.tag; set => go.tag = value; }
		internal override string GetName() => go != null ? go.name : base.GetName();
		internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
		public bool CompareTag(string t) => go.tag == t;

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

		internal virtual bool IsEnabled => true;

		// Lifecycle, driven by the engine: awake once, then enable/disable as the object and component switch.
		internal void Activate()
		{
			if (destroyed || !go.activeInHierarchy) return;
			if (!awoken)
			{
				if (Engine.building) { Engine.Defer(this); return; }
				awoken = true;
				OnAwake();
				if (destroyed || !go.activeInHierarchy) return;
			}
			if (IsEnabled && !live) { live = true; OnEnabled(); }
		}

		internal void Deactivate()
		{
			if (!live) return;
			live = false;
			OnDisabled();
		}

		internal virtual void OnAwake() { }
		internal virtual void OnEnabled() { }
		internal virtual void OnDisabled() { }
		internal virtual void OnDestroyed() { }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.version++;
				if (value) Activate(); else Deactivate();
			}
		}
		public bool isActiveAndEnabled => live;
		internal override bool IsEnabled => m_Enabled;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Holds one required type. Unity's attribute also has constructors that take two or three
		/// types and keeps them in further fields.
		/// </summary>
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The header text is discarded here, while Unity's attribute keeps it in its public header
		/// field.
		/// </summary>
		public HeaderAttribute(string header) { }
	}

	public static class Resources
	{
		public static T[] FindObjectsOfTypeAll<T>() where T : Object => new List<T>(Engine.AllObjects<T>(true)).ToArray();
	}
}
