using UnityEngine;

// A pooled sound object: plays one clip and goes back to the pool when it ends or is stopped.
public class EffectSoundSource : MonoBehaviour
{
	private AudioSource _source;

	private float _volume;

	private bool _paused;

	private void Awake() {
		_source = GetComponent<AudioSource>();
		if (_source == null)
			_source = gameObject.AddComponent<AudioSource>();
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
		if (!gameObject.activeSelf)
			return;
		_source.Stop();
		if (!SoundManager.IsNull())
			SoundManager.instance.Release(this);
		PoolSystem pool = PoolDictionary.GetInstance((int)PoolMap.Sound);
		if (pool != null)
			pool.ReturnObjectToPool(gameObject);
		else
			gameObject.SetActive(false);
	}
}
