using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music on its own source; effects on pooled EffectSoundSources.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	private const float MusicFadeOutTime = 1f;

	private AudioSource _music;

	private float _musicVolume = 1f;

	// Share of the music volume, for fades and the silence after a pickup.
	private float _musicShare = 1f;

	private float _sfxVolume = 1f;

	private Coroutine _fade;

	private readonly List<EffectSoundSource> _playing = new List<EffectSoundSource>();

	protected override void SingletonAwake() {
		DontDestroyOnLoad(gameObject);
	}

	// Made on first use, as settings may be applied before this Awake.
	private AudioSource Music {
		get {
			if (_music == null) {
				_music = gameObject.AddComponent<AudioSource>();
				_music.loop = true;
			}
			return _music;
		}
	}

	public void PlayAndDestroy(AudioClip clip) {
		Play(clip, 1f, false);
	}

	public EffectSoundSource PlayAndLoop(AudioClip clip, float volume) {
		return Play(clip, volume, true);
	}

	private EffectSoundSource Play(AudioClip clip, float volume, bool loop) {
		PoolSystem pool = PoolDictionary.GetInstance((int)PoolMap.Sound);
		EffectSoundSource source = pool.GetObject(gameObject).GetComponent<EffectSoundSource>();
		source.Play(clip, volume, _sfxVolume, loop);
		// Objects the pool took back on a reset are dropped here.
		_playing.RemoveAll(s => s == null || s == source || !s.gameObject.activeSelf);
		_playing.Add(source);
		return source;
	}

	public void StopSound(EffectSoundSource source) {
		if (source != null)
			source.StopSound();
	}

	internal void Release(EffectSoundSource source) {
		_playing.Remove(source);
	}

	// share: the volume is a share of the music setting (fades, pickups) rather than the setting itself.
	public void SetMusicVolume(float volume, bool share) {
		if (share)
			_musicShare = volume;
		else
			_musicVolume = volume;
		Music.volume = _musicVolume * _musicShare;
	}

	public void SetSFXVolume(float volume) {
		_sfxVolume = volume;
		foreach (EffectSoundSource source in _playing)
			source.SetSFXVolume(volume);
	}

	public void FadeInMusicVolume(float share, float duration, float delay) {
		StartFade(share, duration, delay, null);
	}

	// Fades the theme out, then plays nextTheme if one is given and it is not the one playing.
	public void FadeOutMusicTheme(AudioClip nextTheme = null) {
		if (nextTheme != null && nextTheme == Music.clip && Music.isPlaying)
			return;
		StartFade(0f, MusicFadeOutTime, 0f, () => {
			Music.Stop();
			if (nextTheme != null)
				PlayMusicTheme(nextTheme);
		});
	}

	public void PlayMusicTheme(AudioClip clip) {
		StopFade();
		Music.clip = clip;
		SetMusicVolume(1f, true);
		Music.Play();
	}

	public void StopMusicTheme() {
		StopFade();
		Music.Stop();
	}

	public void PauseAll() {
		Music.Pause();
		foreach (EffectSoundSource source in _playing)
			source.SetPaused(true);
	}

	public void UnpauseAll() {
		Music.UnPause();
		foreach (EffectSoundSource source in _playing)
			source.SetPaused(false);
	}

	private void StartFade(float share, float duration, float delay, Action onDone) {
		StopFade();
		_fade = StartCoroutine(Fade(share, duration, delay, onDone));
	}

	private void StopFade() {
		if (_fade != null)
			StopCoroutine(_fade);
		_fade = null;
	}

	// Runs on unscaled time, so a fade finishes while the game is stopped.
	private IEnumerator Fade(float share, float duration, float delay, Action onDone) {
		float start = Time.unscaledTime + delay;
		float from = _musicShare;
		while (Time.unscaledTime < start + duration) {
			if (Time.unscaledTime >= start)
				SetMusicVolume(Mathf.Lerp(from, share, (Time.unscaledTime - start) / duration), true);
			yield return null;
		}
		SetMusicVolume(share, true);
		_fade = null;
		if (onDone != null)
			onDone();
	}
}
