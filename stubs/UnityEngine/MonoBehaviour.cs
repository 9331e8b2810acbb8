// Stand-in for Unity's MonoBehaviour: engine messages found by reflection, coroutines and Invoke by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		[NonSerialized] internal bool started;

		// Finds a message method on the script's class or its bases, private ones included.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
			methods[(type, name)] = found;
			return found;
		}

		internal bool Has(string message) => FindMethod(GetType(), message) != null;

		// Sends a message if the script has it; an exception is logged as the engine does, and the frame goes on.
		internal object Send(string message, object arg = null)
		{
			MethodInfo m = FindMethod(GetType(), message);
			if (m == null || destroyed) return null;
			try
			{
				return m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Engine.LogException(e.InnerException);
				return null;
			}
		}

		internal override void OnAwake() { Engine.behaviours.Add(this); Send("Awake"); }
		internal override void OnEnabled() => Send("OnEnable");
		internal override void OnDisabled() => Send("OnDisable");
		internal override void OnDestroyed() => Send("OnDestroy");

		internal void CallStart()
		{
			started = true;
			if (Send("Start") is IEnumerator routine) StartCoroutine(routine);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this && c.routine == routine) c.done = true;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) routine.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this) c.done = true;
		}

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, time = Time.time + time });
		}

		public void CancelInvoke()
		{
			Engine.invokes.RemoveAll(i => i.owner == this);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A running coroutine: what it waits on decides in which phase of which frame it goes on.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done, endOfFrame;
		internal int frame;
		internal float wakeTime;
		internal object waitOn;

		internal bool Ready(bool endPhase)
		{
			if (done) return false;
			if (waitOn is Coroutine child) return child.done && !endPhase;
			return endOfFrame == endPhase && Time.frameCount >= frame && Time.time >= wakeTime;
		}

		internal void Advance()
		{
			if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return; }
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Engine.LogException(e); more = false; }
			if (!more || done)
			{
				done = true;
				foreach (Coroutine parent in Engine.coroutines.ToArray()) if (parent.waitOn == this && !parent.done) parent.Advance();
				return;
			}
			object y = routine.Current;
			waitOn = null;
			endOfFrame = false;
			frame = Time.frameCount + 1;
			wakeTime = 0;
			if (y is WaitForEndOfFrame)
			{
				endOfFrame = true;
				if (!Engine.inEndOfFrame) frame = Time.frameCount;
			}
			else if (y is WaitForSeconds w) wakeTime = Time.time + w.seconds;
			else if (y is IEnumerator nested) waitOn = owner.StartCoroutine(nested);
			else if (y is Coroutine) waitOn = y;
		}
	}
}
