// Stand-in for Unity's Animator and ParticleSystem: they keep their parameters and play state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
	}

	// An animator controller asset: here, its name and the parameters it declares.
	public class RuntimeAnimatorController : Object
	{
		public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		public float speed = 1;
		public AnimatorCullingMode cullingMode;
		[NonSerialized] Dictionary<string, object> values;
		[NonSerialized] string state;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get => m_Controller;
			set { m_Controller = value; values = null; state = null; }
		}

		public AnimatorControllerParameter[] parameters => m_Controller != null ? m_Controller.parameters : new AnimatorControllerParameter[0];

		// The controller's parameters, cleared (again after Rebind or a new controller).
		Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				foreach (AnimatorControllerParameter p in parameters)
					values[p.name] = p.type == AnimatorControllerParameterType.Float ? 0f : p.type == AnimatorControllerParameterType.Int ? 0 : (object)false;
				return values;
			}
		}

		void Set(string name, object value)
		{
			if (Values.ContainsKey(name)) values[name] = value;
			else Debug.LogWarning("Parameter '" + name + "' does not exist.");
		}
		object Get(string name) => Values.TryGetValue(name, out object v) ? v : null;

		public void SetBool(string name, bool value) => Set(name, value);
		public void SetFloat(string name, float value) => Set(name, value);
		/// <summary>
		/// The trigger stays true here until Rebind or a new controller, whereas in Unity a
		/// transition that uses the trigger resets it.
		/// </summary>
		public void SetTrigger(string name) => Set(name, true);
		/// <summary>
		/// Only the name is stored here; Unity switches the animator into that state and plays it.
		/// </summary>
		public void Play(string stateName) => state = stateName;
		public void Rebind() { values = null; state = null; }
	}

	public sealed class ParticleSystem : Component
	{
		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public float duration { get => ps.duration; set => ps.duration = value; }
			public bool loop { get => ps.loop; set => ps.loop = value; }
		}

		[SerializeField] float duration = 5;
		[SerializeField] bool loop = true, playOnAwake = true;
		[NonSerialized] bool playing;
		[NonSerialized] float startTime;

		public MainModule main => new MainModule(this);
		// A system without loop ends once its duration has passed.
		public bool isPlaying => playing && (loop || Time.time - startTime < duration);
		public bool isEmitting => isPlaying;
		public void Play() { playing = true; startTime = Time.time; }
		public void Stop() => playing = false;
		internal override void OnEnabled() { if (playOnAwake) Play(); }
	}
}
