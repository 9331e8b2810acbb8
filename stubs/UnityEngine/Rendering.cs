// Stand-in for Unity's cameras, renderers, sprites, materials and culling groups: no pixels, only what is in view.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5;
		public float fieldOfView = 60;
		public RenderTexture targetTexture;
		float? m_Aspect;

		public float aspect
		{
			get => m_Aspect ?? (targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height);
			set => m_Aspect = value;
		}

		// The enabled camera tagged MainCamera, first made first.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.AllObjects<Camera>(false)) if (c.live && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// The world rectangle the camera sees on the z = 0 plane.
		internal Rect View
		{
			get
			{
				Vector3 p = transform.position;
				float h = orthographic ? orthographicSize : Math.Abs(p.z) * (float)Math.Tan(fieldOfView * Math.PI / 360);
				float w = h * aspect;
				return new Rect(p.x - w, p.y - h, w * 2, h * 2);
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[NonSerialized] Material instance;
		[field: NonSerialized] public bool isVisible { get; internal set; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		// The renderer's own material, made on first use.
		public Material material { get => instance ?? (instance = new Material()); set => instance = value; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		// The sprite's size (one unit square without one) scaled by the transform, centred on its position.
		public override Bounds bounds
		{
			get
			{
				Vector3 size = sprite != null ? sprite.bounds.size : Vector3.one;
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetFloat(string property, float value) => values[property] = value;
		public float GetFloat(string property) => values.TryGetValue(property, out object v) && v is float f ? f : 0;
		public void SetColor(string property, Color value) => values[property] = value;
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// <summary>
		/// Always centred on the origin, and the pivot given to Create is ignored; Unity's sprite
		/// bounds are shifted by the pivot.
		/// </summary>
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
		{
			return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	public struct BoundingSphere
	{
		public Vector3 position;
		public float radius;
		public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
	}

	public struct CullingGroupEvent
	{
		public int index { get; internal set; }
		public bool isVisible { get; internal set; }
		public bool wasVisible { get; internal set; }
		public bool hasBecomeVisible => isVisible && !wasVisible;
		public bool hasBecomeInvisible => !isVisible && wasVisible;
	}

	// Checks its spheres against its camera's view each frame and reports each change.
	public class CullingGroup : IDisposable
	{
		public delegate void StateChanged(CullingGroupEvent sphere);
		public StateChanged onStateChanged;
		public Camera targetCamera;
		BoundingSphere[] spheres = new BoundingSphere[0];
		bool[] visible = new bool[0];
		int count;

		public CullingGroup() { Visibility.groups.Add(this); }
		public void Dispose() { Visibility.groups.Remove(this); }
		public void SetBoundingSpheres(BoundingSphere[] array) { spheres = array; count = array.Length; }
		public void SetBoundingSphereCount(int count) => this.count = count;

		internal void Update()
		{
			if (visible.Length < spheres.Length) Array.Resize(ref visible, spheres.Length);
			if (targetCamera == null) return;
			Rect view = targetCamera.View;
			for (int i = 0; i < count && i < spheres.Length; i++)
			{
				BoundingSphere s = spheres[i];
				float dx = s.position.x - Mathf.Clamp(s.position.x, view.xMin, view.xMax);
				float dy = s.position.y - Mathf.Clamp(s.position.y, view.yMin, view.yMax);
				// Spheres are tested against the flat view rectangle on z = 0 with depth ignored,
				// not against the camera frustum as in Unity.
				bool now = dx * dx + dy * dy <= s.radius * s.radius;
				if (now == visible[i]) continue;
				visible[i] = now;
				onStateChanged?.Invoke(new CullingGroupEvent { index = i, isVisible = now, wasVisible = !now });
			}
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	// Once a frame: renderers entering or leaving the main camera's view, and the culling groups.
	internal static class Visibility
	{
		internal static readonly List<CullingGroup> groups = new List<CullingGroup>();

		internal static void Reset() => groups.Clear();

		internal static void Update()
		{
			Camera cam = Camera.main;
			Rect view = cam != null ? cam.View : default(Rect);
			foreach (Renderer r in Engine.AllObjects<Renderer>(true))
			{
				bool active = r.gameObject.activeInHierarchy;
				// Only the main camera's 2D view rectangle counts here, while Unity marks a
				// renderer visible when any camera renders it.
				bool now = active && r.enabled && cam != null && Overlaps(r.bounds, view);
				if (now == r.isVisible) continue;
				r.isVisible = now;
				if (!active) continue;
				foreach (Component c in r.gameObject.components.ToArray())
					if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) mb.Send(now ? "OnBecameVisible" : "OnBecameInvisible");
			}
			foreach (CullingGroup g in groups.ToArray()) g.Update();
		}

		static bool Overlaps(Bounds b, Rect r) => b.max.x >= r.xMin && b.min.x <= r.xMax && b.max.y >= r.yMin && b.min.y <= r.yMax;
	}
}

namespace UnityEngine.Rendering
{
	public static class SplashScreen
	{
		/// <summary>
		/// Always finished here; Unity's reports false while the splash screen is still showing.
		/// </summary>
		public static bool isFinished => true;
	}
}

namespace UnityEngine.Profiling
{
	// Keeps its settings and prints each log file it is given; nothing is profiled here.
	public static class Profiler
	{
		static string _logFile = "";
		public static string logFile
		{
			get => _logFile;
			set { _logFile = value; if (!string.IsNullOrEmpty(value)) Engine.Log("Profiler: log file " + value); }
		}
		public static bool enableBinaryLog { get; set; }
		public static bool enabled { get; set; }
	}
}
