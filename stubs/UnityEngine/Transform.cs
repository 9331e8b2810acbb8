// Stand-in for Unity's Transform and RectTransform: a hierarchy with position and scale (no rotation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a tree of transforms that hold a local position and scale, builds world position and
	/// lossy scale through the parent chain, and runs reparenting inside Engine.ChangeActive.
	/// Unlike Unity's Transform, it has no rotation, so TransformPoint only scales and offsets, and
	/// RectTransform adds nothing to it.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 lossyScale => _parent == null ? m_LocalScale : Vector3.Scale(_parent.lossyScale, m_LocalScale);
		public Vector3 position
		{
			get => _parent == null ? m_LocalPosition : _parent.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, d = p - position;
			return new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
		}
		public void Translate(Vector3 translation) { position += translation; }
		public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			for (Transform t = p; t != null; t = t._parent) if (t == this) return;
			Vector3 pos = position, scale = lossyScale;
			Engine.ChangeActive(go, () =>
			{
				if (p == null) go.kept = root.go.kept;
				_parent?.children.Remove(this);
				p?.children.Add(this);
				_parent = p;
			});
			if (worldPositionStays)
			{
				position = pos;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(ps.x != 0 ? scale.x / ps.x : 0, ps.y != 0 ? scale.y / ps.y : 0, ps.z != 0 ? scale.z / ps.z : 0);
			}
		}

		// Finds a descendant by name or by a path of names ("Child/Grandchild").
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children) if (c.go.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		// This object and all below it, depth first, parents before children.
		internal List<GameObject> Tree()
		{
			List<GameObject> list = new List<GameObject>();
			AddTree(list);
			return list;
		}
		void AddTree(List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform c in children) c.AddTree(list);
		}
	}

	public class RectTransform : Transform
	{
	}
}
