/*
 * Static properties over PlayerPrefs for persisted player settings. The volume setters store the
 * raw value, apply a quarter of it to SoundManager and raise change events. Load applies the
 * stored volumes without raising events.
 */
using System;
using UnityEngine;

public static class GameSettings
{
	public delegate void OnMusicVolumeChangeAction(float musicVolume);

	public delegate void OnSFXVolumeChangeAction(float sfxVolume);

	public delegate void OnTouchVibrationChangeAction(bool useTouchVibration);

	private static bool _touchVibration;

	public static bool IsGameUnlocked
	{
		get
		{
			// A missing key reads as 0, so the game counts as locked until the key is set.
			return PlayerPrefs.GetInt("GameUnlocked").Equals(1);
		}
		set
		{
			PlayerPrefs.SetInt("GameUnlocked", value ? 1 : 0);
		}
	}

	public static bool IsBonusUnlocked
	{
		get
		{
			return PlayerPrefs.GetInt("GameBeaten").Equals(1);
		}
	}

	public static float MusicVolume
	{
		get
		{
			// The audible level is a quarter of the stored value, so 1 becomes 0.25.
			return InternalMusicVolume * 0.25f;
		}
	}

	public static float InternalMusicVolume
	{
		get
		{
			// Defaults to full volume when the key has never been written.
			return PlayerPrefs.HasKey("MusicVolume") ? PlayerPrefs.GetFloat("MusicVolume") : 1f;
		}
		set
		{
			PlayerPrefs.SetFloat("MusicVolume", value);
			float volume = value * 0.25f;
			Singleton<SoundManager>.instance.SetMusicVolume(volume, false);
			// Written to disk at once; the non-volume setters here do not call Save.
			PlayerPrefs.Save();
			if (GameSettings.OnMusicVolumeChange != null)
			{
				GameSettings.OnMusicVolumeChange(volume);
			}
		}
	}

	public static float SFXVolume
	{
		get
		{
			return InternalSfxVolume * 0.25f;
		}
	}

	public static float InternalSfxVolume
	{
		get
		{
			return PlayerPrefs.HasKey("SFXVolume") ? PlayerPrefs.GetFloat("SFXVolume") : 1f;
		}
		set
		{
			PlayerPrefs.SetFloat("SFXVolume", value);
			float volume = value * 0.25f;
			Singleton<SoundManager>.instance.SetSFXVolume(volume);
			PlayerPrefs.Save();
			if (GameSettings.OnSFXVolumeChange != null)
			{
				GameSettings.OnSFXVolumeChange(volume);
			}
		}
	}

	public static bool TouchVibration
	{
		get
		{
			// Reads PlayerPrefs, not the _touchVibration field.
			return PlayerPrefs.GetInt("TouchVibration") == 1;
		}
		set
		{
			_touchVibration = value;
			PlayerPrefs.SetInt("TouchVibration", _touchVibration ? 1 : 0);
			if (GameSettings.OnTouchVibrationChange != null)
			{
				GameSettings.OnTouchVibrationChange(_touchVibration);
			}
		}
	}

	public static int Vsync
	{
		get
		{
			return PlayerPrefs.GetInt("Vsync");
		}
		set
		{
			QualitySettings.vSyncCount = value;
			// Stores the value QualitySettings reports after the assignment.
			PlayerPrefs.SetInt("Vsync", QualitySettings.vSyncCount);
		}
	}

	public static bool ThumbControl
	{
		get
		{
			// Any positive stored value counts as enabled.
			return PlayerPrefs.GetInt("ThumbControl") > 0;
		}
		set
		{
			PlayerPrefs.SetInt("ThumbControl", value ? 1 : 0);
			if (Singleton<GameManager>.instance != null)
			{
				Singleton<GameManager>.instance.PlayerController.UpdatePlayerInputSetup();
			}
		}
	}

	public static bool Fullscreen
	{
		get
		{
			// Reads the live screen state; the Fullscreen key is only ever written here.
			return Screen.fullScreen;
		}
		set
		{
			Screen.fullScreen = value;
			PlayerPrefs.SetInt("Fullscreen", value ? 1 : 0);
		}
	}

	public static event OnMusicVolumeChangeAction OnMusicVolumeChange;

	public static event OnSFXVolumeChangeAction OnSFXVolumeChange;

	public static event OnTouchVibrationChangeAction OnTouchVibrationChange;

	public static void SetDefaults()
	{
		// Goes through the setters, so sound levels apply and change events fire. ThumbControl and
		// Fullscreen are left as they are.
		InternalMusicVolume = 1f;
		InternalSfxVolume = 1f;
		TouchVibration = false;
		Vsync = 0;
	}

	public static void Load()
	{
		Singleton<SoundManager>.instance.SetMusicVolume(MusicVolume, false);
		Singleton<SoundManager>.instance.SetSFXVolume(SFXVolume);
	}
}
