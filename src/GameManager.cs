/*
 * Keeps run-wide game state in a singleton: lives, checkpoint, collectible and death counters,
 * pause state, and the timing of rate popups and interstitial ads. OnEnable caches managers and
 * settings, finds Player1 and the main camera, and subscribes to player, collectible, input-device
 * and life-recharge events, which OnDisable removes. Each respawn spends a life and saves, then
 * shows the no-life popup, the rate popup or an ad. The CurrentLives and infinite-life setters
 * push every change to the save data and the popup UI. The Wait coroutines delay player and camera
 * calls until those references exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using InControl;
using MovementEffects;
using UnityEngine;

[Serializable]
public struct QuickRespawnerData
{
	public CameraStateData cameraState;

	public SerializableV2 currentRespawnPos;

	public float playerFacingDirection;

	public string levelName;

	public int lastDestSpawner;

	public QuickRespawnerData(CameraStateData camState, SerializableV2 currRespawnPos, string lvlName, float facingDir, int lastPSpawnerPos)
	{
		cameraState = camState;
		// Builds the respawn position again from its x and y instead of storing the argument.
		currentRespawnPos = new SerializableV2(currRespawnPos.x, currRespawnPos.y);
		levelName = lvlName;
		playerFacingDirection = facingDir;
		lastDestSpawner = lastPSpawnerPos;
	}
}
public class GameManager : Singleton<GameManager>
{
	public enum GameMode
	{
		Normal,
		TerrysDream
	}

	public delegate void OnTorchLitAction();

	public delegate void OnNotesShownAction();

	/// <summary>
	/// Minimum seconds between interstitial ads.
	/// </summary>
	private const int TimeBetweenIntertitials = 90;

	public int HOUR_IN_SECONDS = 3600;

	public QuickRespawnerData currQuickRespawnerData;

	public PlayerController PlayerController;

	public CameraController CameraController;

	public UIManager UIManager;

	public PopupScreenController PopupScreenController;

	public float playTime;

	public int deathCounter;

	public int ZombieInTractorCount;

	/// <summary>
	/// PauseGameMenu refuses to pause while this is true.
	/// </summary>
	public static bool PlayerDying;

	public const int MaxTorches = 40;

	public const ushort MaxNotesShown = 16;

	private ushort _currentLives;

	public const ushort MaxDVDs = 20;

	public bool paused;

	public bool logoShown;

	[SerializeField]
	private RatePopup ratePopup;

	[SerializeField]
	private AudioClip pauseClip;

	[SerializeField]
	private AudioClip doorOpenClip;

	[SerializeField]
	private AudioClip pupPickupClip;

	[HideInInspector]
	public bool GameOver;

	[HideInInspector]
	public bool CanPause;

	/// <summary>
	/// Time.time when the last interstitial was shown. Because it starts at 0, the first ad waits
	/// until more than 90 seconds of game time have passed.
	/// </summary>
	private float lastAddsTime;

	private bool temporaryInfiniteLife;

	private bool infiniteLife;

	public bool InSaveBlocker;

	private ushort _notesShown;

	private int _torchesLitCount;

	/// <summary>
	/// Counts CallRatePopup calls since the rate popup last appeared.
	/// </summary>
	private int _currentGameplayDeathsCount;

	/// <summary>
	/// Threshold read from settings in OnEnable. The popup appears once the count reaches it.
	/// </summary>
	private int _livesCountToCallRatePopup;

	private AchievementController _achievementController;

	private InteractionsManager _cachedInteractionsManager;

	private ApplicationManager _cachedApplicationManager;

	private NecroSettings _settings;

	public EffectSoundSource ZombieTractorRaySource { get; set; }

	public int TorchesLitCount
	{
		get
		{
			return _torchesLitCount;
		}
		// Raises OnTorchLit on every assignment, even when the value does not change.
		set
		{
			_torchesLitCount = value;
			if (this.OnTorchLit != null)
			{
				this.OnTorchLit();
			}
		}
	}

	public ushort NotesShown
	{
		get
		{
			return _notesShown;
		}
		set
		{
			_notesShown = value;
			if (this.OnNoteShown != null)
			{
				this.OnNoteShown();
			}
		}
	}

	public ushort CurrentLives
	{
		get
		{
			return _currentLives;
		}
		// Writes through to the save data and refreshes the lives display, so
		// PopupScreenController must be set before any assignment.
		set
		{
			_currentLives = value;
			Singleton<ApplicationManager>.instance._saveData.currentLives = _currentLives;
			PopupScreenController.SetTotalLives(_currentLives, HasInfiniteLife());
		}
	}

	public bool HideAdds { get; set; }

	public ushort LastCheckpoint { get; set; }

	public ushort DvdsCollected { get; set; }

	public bool TemporaryInfiniteLife
	{
		get
		{
			return temporaryInfiniteLife;
		}
		// Both infinite-life setters only notify the popup screen. HasInfiniteLife combines the
		// two flags.
		set
		{
			temporaryInfiniteLife = value;
			PopupScreenController.OnInfiniteLife();
		}
	}

	public bool InfiniteLife
	{
		get
		{
			return infiniteLife;
		}
		set
		{
			infiniteLife = value;
			PopupScreenController.OnInfiniteLife();
		}
	}

	public event OnTorchLitAction OnTorchLit;

	public event OnNotesShownAction OnNoteShown;

	private void OnEnable()
	{
		_settings = NecroSettings.SETTINGS;
		_cachedInteractionsManager = Singleton<InteractionsManager>.instance;
		_cachedApplicationManager = Singleton<ApplicationManager>.instance;
		_achievementController = _achievementController ?? new AchievementController();
		_achievementController.Register();
		GameObject spawnObject;
		// Pspawn is optional. Without it, the respawn position keeps its serialized value.
		if ((bool)(spawnObject = GameObject.Find("Pspawn")))
		{
			currQuickRespawnerData.currentRespawnPos = (SerializableV2)spawnObject.transform.position;
		}
		// Expects an object named Player1 with a PlayerController, and a CameraController on the
		// main camera.
		PlayerController = GameObject.Find("Player1").GetComponent<PlayerController>();
		CameraController = Camera.main.GetComponent<CameraController>();
		GameOver = false;
		global::PlayerController.OnPlayerDies += OnPlayerDied;
		global::PlayerController.OnPlayerRespawn += OnPlayerRespawn;
		CollectibleScript.OnCollected += CheckAllDvdsCollected;
		InputManager.OnDeviceAttached += OnDeviceAttached;
		InputManager.OnDeviceDetached += OnDeviceDetached;
		InputManager.OnActiveDeviceChanged += OnDeviceChanged;
		UIManager.OnPupHint += OnPuphint;
		CanPause = true;
		// Starts paused, so playTime does not grow and the pause button is not read until
		// UnpauseGame runs.
		paused = true;
		Singleton<ApplicationManager>.instance.OnLifeRecharged += OnLifeRecharged;
		_livesCountToCallRatePopup = _settings.LivesCountToCallRatePopup;
	}

	public void Retry()
	{
		PlayerController.PlayerDies();
	}

	private void OnPuphint(PUP_TYPE type)
	{
	}

	private void OnLifeRecharged()
	{
		SaveData saveData = _cachedApplicationManager.SaveData;
		// Goes through the setter, so the same value is written back to the save data and the UI
		// refreshes.
		CurrentLives = saveData.currentLives;
	}

	private void OnDeviceAttached(InputDevice device)
	{
		UnityInputDeviceManager.DEBUG_PS4("XXX OnDeviceAttached Device:" + device.Name + " GUID:" + device.GUID);
	}

	private void OnDeviceDetached(InputDevice device)
	{
		UnityInputDeviceManager.DEBUG_PS4("XXX OnDeviceDetached Device:" + device.Name + " GUID:" + device.GUID);
		// Losing a controller opens the pause menu and pauses audio.
		PauseGame(true, true);
	}

	private void OnDeviceChanged(InputDevice device)
	{
		UnityInputDeviceManager.DEBUG_PS4("XXX OnDeviceChanged Device:" + device.Name + " GUID:" + device.GUID);
	}

	public void OnCheckpoint(ushort checkpointId)
	{
		int checkpointIndex = IsValidCheckpoint(checkpointId);
		// A checkpoint is accepted only if it is later than LastCheckpoint and is the next entry
		// in the settings list.
		if (LastCheckpoint < checkpointId && checkpointIndex >= 0)
		{
			float previousProgress = NecroSettings.SETTINGS.GetProgress(LastCheckpoint);
			LastCheckpoint = checkpointId;
			float newProgress = NecroSettings.SETTINGS.GetProgress(LastCheckpoint);
			float percentageToOfferBuyGame = NecroSettings.SETTINGS.PercentageToOfferBuyGame;
			// The purchase offer appears only when progress strictly crosses the threshold. With
			// threshold 0.5, going from 0.4 to 0.6 shows it, but 0.4 to 0.5 does not. Players with
			// infinite life never see it.
			if (previousProgress < percentageToOfferBuyGame && newProgress > percentageToOfferBuyGame && !HasInfiniteLife())
			{
				PopupScreenController.ShowBuyGameOfferPopup();
			}
		}
	}

	/// <summary>
	/// Returns the index of checkpointId if it is the entry right after LastCheckpoint, otherwise
	/// -1. With checkpoints {3, 7, 12}, LastCheckpoint 0 accepts only 3, and LastCheckpoint 7 stops
	/// the scan at index 1 and accepts only 12. The list must have at least one entry when
	/// LastCheckpoint is 0.
	/// </summary>
	private int IsValidCheckpoint(ushort checkpointId)
	{
		int[] checkpoints = NecroSettings.SETTINGS.checkpoints;
		int currentIndex = 0;
		for (int i = 0; i < checkpoints.Length; i++)
		{
			currentIndex = i;
			// Stops at the first entry at or above LastCheckpoint. If there is none, the last
			// index remains.
			if (checkpoints[i] >= LastCheckpoint)
			{
				break;
			}
		}
		if (LastCheckpoint == 0)
		{
			if (checkpoints[0] == checkpointId)
			{
				return 0;
			}
			return -1;
		}
		if (currentIndex + 1 < checkpoints.Length && checkpoints[currentIndex + 1] == checkpointId)
		{
			return currentIndex + 1;
		}
		return -1;
	}

	private void OnDisable()
	{
		_achievementController.UnRegister();
		_cachedApplicationManager.OnLifeRecharged -= OnLifeRecharged;
		global::PlayerController.OnPlayerRespawn -= OnPlayerRespawn;
		global::PlayerController.OnPlayerDies -= OnPlayerDied;
		CollectibleScript.OnCollected -= CheckAllDvdsCollected;
		InputManager.OnDeviceAttached -= OnDeviceAttached;
		InputManager.OnDeviceDetached -= OnDeviceDetached;
		InputManager.OnActiveDeviceChanged -= OnDeviceChanged;
		UIManager.OnPupHint -= OnPuphint;
	}

	public void OnPlayerRespawn()
	{
		// With infinite life, no life is spent, nothing is saved and no ad is shown. Only the
		// rate-popup count advances.
		if (HasInfiniteLife())
		{
			CallRatePopup();
			return;
		}
		// The guard keeps the ushort from wrapping below zero.
		if (_currentLives > 0)
		{
			CurrentLives--;
		}
		_cachedInteractionsManager.SaveGame(true);
		// PauseGame pauses the game here as a side effect. If pausing is not allowed, the flow
		// falls through to the rate popup and ads.
		if (_currentLives <= 0 && PauseGame(false))
		{
			// This death still counts toward the rate popup. unpause is false so the game stays
			// paused under the no-life popup.
			CallRatePopup(false);
			PopupScreenController.ShowNoLifePopup(true);
			return;
		}
		bool ratePopupShown = CallRatePopup();
		if (!ratePopupShown && CanShowAdds())
		{
			lastAddsTime = Time.time;
			Singleton<AddsManager>.instance.ShowInterstitial();
		}
		else if (!Singleton<ApplicationManager>.instance.SaveData.hideAdds)
		{
			Singleton<AddsManager>.instance.LoadInterstitial();
		}
	}

	public bool CallRatePopup(bool unpause = true)
	{
		_currentGameplayDeathsCount++;
		// Short-circuits, so PauseGame runs only once the count is reached and the game is
		// unrated. A failed pause returns false and keeps the count, so the next call tries again.
		// With a threshold of 5, calls one to four return false and the fifth shows the popup.
		if (_currentGameplayDeathsCount < _livesCountToCallRatePopup || _cachedApplicationManager.ratedGame || !PauseGame(false))
		{
			return false;
		}
		_currentGameplayDeathsCount = 0;
		ratePopup.unpause = unpause;
		ratePopup.gameObject.SetActive(true);
		return true;
	}

	public void OnPlayerDied()
	{
		deathCounter++;
	}

	public bool HasInfiniteLife()
	{
		return infiniteLife || temporaryInfiniteLife;
	}

	public bool CanShowAdds()
	{
		// Example: lastAddsTime 10 and Time.time 95 give 85 seconds, so no ad yet.
		bool adTimePassed = Time.time - lastAddsTime > TimeBetweenIntertitials;
		return !Singleton<ApplicationManager>.instance.SaveData.hideAdds && adTimePassed;
	}

	private void Update()
	{
		// ApplicationManager.HackForceFixed decides whether InternalUpdate runs once per frame or
		// once per physics step.
		if (!ApplicationManager.HackForceFixed)
		{
			InternalUpdate();
		}
	}

	private void FixedUpdate()
	{
		if (ApplicationManager.HackForceFixed)
		{
			InternalUpdate();
		}
	}

	private void InternalUpdate()
	{
		if (!paused)
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so playTime is correct in
			// either mode.
			playTime += Time.deltaTime;
			if (!GameOver && !UIManager.isShowingSlides && Singleton<ApplicationManager>.instance.Input.Pause.WasPressed)
			{
				PauseGame();
			}
		}
	}

	public bool PauseGame(bool openPauseMenu = true, bool pauseAudio = true, float timeScale = 0f)
	{
		// While CanPause is off this does nothing and returns false. Callers use the result to
		// decide whether a popup may open.
		if (CanPause)
		{
			UnityEngine.Debug.Log("XXX Pause game called");
			Vibration.StopVibration();
			paused = true;
			PlayerController.LockInput();
			// The default of 0 freezes scaled time until UnpauseGame sets it back to 1.
			Time.timeScale = timeScale;
			if (pauseAudio)
			{
				Singleton<SoundManager>.instance.PauseAll();
			}
			if (openPauseMenu)
			{
				UIManager.ShowPause();
				Singleton<SoundManager>.instance.PlayAndDestroy(pauseClip);
			}
			return true;
		}
		return false;
	}

	public void PauseGameMenu()
	{
		// Pausing from the menu is refused while the player is dying or a level transition is
		// running.
		if (!PlayerDying && !LevelManager.InLevelTransition)
		{
			PauseGame();
		}
	}

	public void UnpauseGame(bool unpauseAudio = true)
	{
		UnityEngine.Debug.Log("XXX UNPause game called");
		// Does not check CanPause, and always sets timeScale back to 1 whatever PauseGame used.
		paused = false;
		Time.timeScale = 1f;
		// Input stays locked while a power-up hint is on screen.
		if (!UIManager.IsShowingPUPHint)
		{
			PlayerController.UnlockInput();
		}
		if (unpauseAudio)
		{
			Singleton<SoundManager>.instance.UnpauseAll();
		}
	}

	public void SetPlayerPosition(Vector3 pos)
	{
		if (PlayerController != null)
		{
			PlayerController.transform.position = pos;
		}
		else
		{
			// Until the player is assigned, the move is handed to a coroutine that checks every
			// frame.
			Timing.RunCoroutine(WaitAndSetPlayerPosition(pos));
		}
	}

	private IEnumerator<float> WaitAndSetPlayerPosition(Vector3 pos)
	{
		while (PlayerController == null)
		{
			yield return Timing.WaitForOneFrame;
		}
		PlayerController.transform.position = pos;
	}

	private void OnApplicationPause(bool pause)
	{
		// Saves on both pause and resume, because the flag is not read. Skipped while
		// InSaveBlocker is set.
		if (!InSaveBlocker)
		{
			Singleton<InteractionsManager>.instance.SaveGame(false);
		}
	}

	internal void CenterCamera(Vector3 pos)
	{
		if (CameraController != null)
		{
			CameraController.CenterCamera(pos);
		}
		else
		{
			Timing.RunCoroutine(WaitAndCenterCamera(pos));
		}
	}

	private IEnumerator<float> WaitAndCenterCamera(Vector3 pos)
	{
		while (CameraController == null)
		{
			yield return Timing.WaitForOneFrame;
		}
		CameraController.CenterCamera(pos);
	}

	public void PlayDoorOpenAudio()
	{
		Singleton<SoundManager>.instance.PlayAndDestroy(doorOpenClip);
	}

	public void SetPlayerPupLevel(int pupLevel)
	{
		if (PlayerController != null)
		{
			PlayerController.PupLevel = (PowerUpLevels)pupLevel;
		}
		else
		{
			Timing.RunCoroutine(WaitAndSetPupLevel((PowerUpLevels)pupLevel));
		}
	}

	private IEnumerator<float> WaitAndSetPupLevel(PowerUpLevels pupLevel)
	{
		while (PlayerController == null)
		{
			yield return Timing.WaitForOneFrame;
		}
		PlayerController.PupLevel = pupLevel;
	}

	private void CheckAllDvdsCollected()
	{
		// Runs on every collect event and pushes the count and the free life cap to
		// ApplicationManager.
		_cachedApplicationManager._dvds = DvdsCollected;
		_cachedApplicationManager._maxLives = NecroSettings.SETTINGS.GetMaxLivesWonFreely(DvdsCollected);
		// At exactly 20 DVDs, the endless jetpack is granted after a one-second delay, with a
		// pickup sound.
		if (DvdsCollected == MaxDVDs)
		{
			Timer.Countdown(1f, delegate
			{
				PlayerController.SetPupLevel(PowerUpLevels.EndlessJetpack, true);
				Singleton<SoundManager>.instance.PlayAndDestroy(pupPickupClip);
			});
		}
	}

	internal void DestroyChildZombies()
	{
		// Children are activated first because GetComponentsInChildren with no arguments skips
		// inactive objects.
		foreach (Transform item in transform)
		{
			item.gameObject.SetActive(true);
		}
		foreach (ZombieBehaviour zombieBehaviour in GetComponentsInChildren<ZombieBehaviour>())
		{
			Destroy(zombieBehaviour.gameObject);
		}
	}
}
