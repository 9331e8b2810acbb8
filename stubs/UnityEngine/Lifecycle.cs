// Stand-in for the Unity engine's object lifecycle: awakening, activation, destruction and Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
		static readonly List<Component> pendingAwake = new List<Component>();
		internal static bool building;
		// Bumped whenever objects or components come, go or switch, so lookups can keep their lists.
		internal static int version;

		internal static void Defer(Component c)
		{
			if (!c.queued) pendingAwake.Add(c);
			c.queued = true;
		}

		internal static void Build(Action build)
		{
			bool outer = building;
			building = true;
			try { build(); }
			finally { building = outer; }
			if (outer) return;
			List<Component> list = new List<Component>(pendingAwake);
			pendingAwake.Clear();
			// Awake and OnEnable run here in creation order, by object id and then component
			// index, whereas Unity gives no such order across objects.
			list.Sort((a, b) => a.go.id != b.go.id ? a.go.id.CompareTo(b.go.id) : a.go.components.IndexOf(a).CompareTo(b.go.components.IndexOf(b)));
			foreach (Component c in list) c.queued = false;
			foreach (Component c in list) c.Activate();
		}

		// Runs a change of parent or active flag, then wakes or disables what it switched on or off.
		internal static void ChangeActive(GameObject root, Action change)
		{
			version++;
			List<GameObject> tree = root.transform.Tree();
			bool[] before = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
			change();
			for (int i = 0; i < tree.Count; i++)
			{
				bool now = tree[i].activeInHierarchy;
				if (now == before[i]) continue;
				foreach (Component c in tree[i].components.ToArray())
				{
					if (now) c.Activate();
					else
					{
						c.Deactivate();
						if (c is MonoBehaviour mb) mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			if (obj is Transform t)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject '" + t.name + "' instead.");
				return;
			}
			if (obj is Component c)
			{
				c.Deactivate();
				if (c.awoken) c.OnDestroyed();
				Forget(c);
				c.go.components.Remove(c);
				return;
			}
			if (obj is GameObject go)
			{
				List<GameObject> tree = go.transform.Tree();
				foreach (GameObject g in tree) foreach (Component k in g.components.ToArray()) k.Deactivate();
				foreach (GameObject g in tree) foreach (Component k in g.components.ToArray()) if (k.awoken && !k.destroyed) k.OnDestroyed();
				Transform p = go.transform._parent;
				if (p != null) p.children.Remove(go.transform);
				foreach (GameObject g in tree)
				{
					foreach (Component k in g.components) Forget(k);
					g.destroyed = true;
					objects.Remove(g);
				}
				return;
			}
			obj.destroyed = true;
		}

		static void Forget(Component c)
		{
			version++;
			c.destroyed = true;
			foreach (Coroutine r in coroutines) if (r.owner == c) r.done = true;
			invokes.RemoveAll(i => i.owner == c);
		}

		// Live objects and components of a type, in the order made; inactive ones only when asked.
		internal static IEnumerable<T> AllObjects<T>(bool includeInactive) where T : Object
		{
			foreach (GameObject g in objects.ToArray())
			{
				if (g.destroyed || !includeInactive && !g.activeInHierarchy) continue;
				if (g is T o) yield return o;
				foreach (Component c in g.components.ToArray()) if (!c.destroyed && c is T t) yield return t;
			}
		}

		// Instantiate: copies the hierarchy with its components; references inside it point to the copies.
		internal static Object Clone(Object original)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null) return original.CloneAsset();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = src.transform.position;
			foreach (GameObject g in copy.transform.Tree())
				foreach (Component c in g.components.ToArray()) c.Activate();
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			g._activeSelf = src._activeSelf;
			g.tag = src.tag;
			g.layer = src.layer;
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src.components)
				if (c != src.transform && !c.destroyed) map[c] = g.AddRaw(c.GetType());
			foreach (Transform child in src.transform.children)
			{
				Transform ct = CopyTree(child.go, map).transform;
				ct._parent = g.transform;
				g.transform.children.Add(ct);
			}
			return g;
		}

		// Copies what Unity would serialize: for the game's classes public and [SerializeField] fields of
		// serializable types; for the engine's own classes every field not marked [NonSerialized].
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					if (TryCopy(f.GetValue(src), map, out object v)) f.SetValue(dst, v);
				}
			}
		}

		static bool TryCopy(object v, Dictionary<Object, Object> map, out object result)
		{
			result = v;
			// A null field stays null here, whereas Unity's serializer gives a field of a custom
			// serializable class a new default instance.
			if (v == null || v is string) return true;
			if (v is Object o) { if (map.TryGetValue(o, out Object m)) result = m; return true; }
			Type t = v.GetType();
			if (t.IsValueType) return true;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), map, out object e)) copy.SetValue(e, i);
				result = copy;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) list.Add(TryCopy(e, map, out object c) ? c : null);
				result = list;
				return true;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			object n;
			// The copy takes the value's runtime class, whereas Unity serializes a plain field by
			// its declared type, so a subclass instance comes back as the base class unless the
			// field has [SerializeReference].
			try { n = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
			CopyFields(v, n, map);
			result = n;
			return true;
		}

		// The exception and the game's own frames of its stack, as the engine's console shows them.
		internal static void LogException(Exception e)
		{
			List<string> lines = new List<string> { e.GetType().Name + ": " + e.Message };
			foreach (string line in (e.StackTrace ?? "").Split('\n'))
				if (!line.Contains("System.Reflection") && !line.Contains("InvokeStub_")) lines.Add(line.TrimEnd());
			Log(string.Join("\n", lines));
		}
	}

	public partial class Object
	{
		internal Object CloneAsset()
		{
			// This is a shallow member copy, so arrays and other referenced objects stay shared
			// with the original, whereas Unity's Instantiate of an asset copies its serialized
			// data.
			Object c = (Object)MemberwiseClone();
			c.id = ++nextId;
			c.name = name + "(Clone)";
			return c;
		}
	}
}
