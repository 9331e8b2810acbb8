// Stand-in for Unity's audio: clips have a length and no sound; sources keep their play state and stop at the clip's end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		static readonly List<AudioSource> playing = new List<AudioSource>();
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		[NonSerialized] bool isPlayingNow, paused;
		[NonSerialized] float position;

		public bool isPlaying => isPlayingNow && !paused;
		public float time { get => position; set => position = value; }

		public void Play()
		{
			if (!live) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			position = 0;
			paused = false;
			isPlayingNow = true;
			if (!playing.Contains(this)) playing.Add(this);
		}

		public void Stop() { isPlayingNow = paused = false; position = 0; playing.Remove(this); }
		public void Pause() { if (isPlayingNow) paused = true; }
		public void UnPause() => paused = false;

		internal override void OnDisabled() => Stop();

		// Playback time runs on real time; a clip that does not loop stops at its end.
		internal static void Advance()
		{
			foreach (AudioSource s in playing.ToArray())
			{
				if (s.destroyed) { playing.Remove(s); continue; }
				if (s.paused) continue;
				s.position += Time.unscaledDeltaTime;
				float length = s.clip != null ? s.clip.length : 0;
				if (s.position < length) continue;
				if (s.loop && length > 0) s.position %= length;
				else s.Stop();
			}
		}

		internal static void Reset() => playing.Clear();
	}
}
