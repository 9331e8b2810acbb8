using UnityEngine;

/// <summary>
/// A pooled sound object: plays one clip and goes back to the pool when it ends or is stopped.
/// </summary>
public class EffectSoundSource : MonoBehaviour
{
	private AudioSource _source;

	private float _volume;

	private bool _paused;

	private void Awake() {
		_source = GetComponent<AudioSource>();
	}

	public void Play(AudioClip clip, float volume, float sfxVolume, bool loop) {
		_volume = volume;
		_paused = false;
		_source.clip = clip;
		_source.loop = loop;
		SetSFXVolume(sfxVolume);
		_source.Play();
	}

	public void SetSFXVolume(float sfxVolume) {
		_source.volume = _volume * sfxVolume;
	}

	public void SetPaused(bool paused) {
		_paused = paused;
		if (paused)
			_source.Pause();
		else
			_source.UnPause();
	}

	// A loop plays until stopped.
	private void Update() {
		if (!_paused && !_source.loop && !_source.isPlaying)
			StopSound();
	}

	public void StopSound() {
		_source.Stop();
		Singleton<SoundManager>.instance.Release(this);
		PoolDictionary.GetInstance((int)PoolMap.Sound).ReturnObjectToPool(gameObject);
	}
}
