/*
 * Persistent singleton that boots the game. Awake keeps the object across scenes, adds a
 * PlatformManager if the scene has none, runs Init and, on non-mobile builds, removes the touch
 * controls and hides the cursor. Init caches settings, resets or creates the sound pool, ensures
 * an IAPPurchaser exists, applies first-run defaults, loads the save through PlatformManager,
 * loads GameSettings, sets the frame rate, builds input bindings and additively loads the
 * Screenshot scene. A life-regeneration timer runs in Update on unscaled time and catches up on
 * focus from the LastPlayedTime PlayerPrefs stamp. Both paths go through UpdateAwayLivesCount.
 */
using Cat.GameManagement;
using Cat.LogSystem;
using Cat.PlataformUtils;
using DG.Tweening;
using InControl;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ApplicationManager : Singleton<ApplicationManager>
{   
	private static readonly CatLog<ApplicationManager> Log = new CatLog<ApplicationManager>();

	[SerializeField]
	private PoolSystem soundPoolSystem;

	/// <summary>
	/// Static, so the value survives scene loads; Reset sets it back to false.
	/// </summary>
	private static bool _hackForceFixed;

	/// <summary>
	/// Passes Time.deltaTime through unchanged, so the value follows timeScale.
	/// </summary>
	public static float CurrDeltaTime {
		get {
			return Time.deltaTime;
		}
	}

	public static bool HackForceFixed {
		get {
			return _hackForceFixed;
		}
		set {
			_hackForceFixed = value;
		}
	}

	/// <summary>
	/// Seconds needed to recover one life. Init sets it from TimeToRecoverLife hours times 3600, so
	/// 0.5 gives 1800.
	/// </summary>
	private float timeToRecoverLife;

	/// <summary>
	/// Records whether Update was counting on the previous frame, so LastPlayedTime is written only
	/// on the frame counting resumes.
	/// </summary>
	private bool _isCountingLivesTime = true;

	private NecroSettings _cachedNecroSettings;

	public int _dvds;

	public int _maxLives;

	public SaveData _saveData;

	public MainMenuUiManager mainMenuUi;

	public bool calculatedAwayTime;

	public bool ratedGame;

	public float currentTimeToRecoverLife;

	/// <summary>
	/// Lives earned while away that could not be applied because no save was loaded yet; the
	/// SaveData setter applies them and clears this field.
	/// </summary>
	private ushort livesRecoveredDuringAwayTime;

	/// <summary>
	/// Unscaled time at which the current recovery interval began; Update measures progress from
	/// this value.
	/// </summary>
	private float _timerStartTime;

	/// <summary>
	/// Assigning a non-null save credits any pending away lives at once, so a save that arrives
	/// after RechargeLifeDuringAwayTime still receives them. Assigning null only stores null.
	/// </summary>
	public SaveData SaveData {
		get {
			return _saveData;
		}
		set {
			_saveData = value;
			if (value == null)
				return;
			UpdateAwayLivesCount(livesRecoveredDuringAwayTime);
			livesRecoveredDuringAwayTime = 0;
		}
	}

	[SerializeField]
	private GameObject[] touchButtons;

	public GeneralControlActions Input { get; private set; }

	public event LifeRecharged OnLifeRecharged;

	/// <summary>
	/// PlatformManager is added before Init because Init loads the save through it.
	/// </summary>
	protected override void SingletonAwake() {
		base.SingletonAwake();
		DontDestroyOnLoad(gameObject);

		PlatformManager pm = FindObjectOfType<PlatformManager>();
		if (!pm) {
			gameObject.AddComponent<PlatformManager>();
		}
			
		Init();
		if (!PlatformUtils.IsMobileBuild) {
			Destroy(GameObject.Find("InControl").GetComponent<TouchManager>());
			Destroy(GameObject.Find("Touch Camera"));
			Destroy(GameObject.Find("TouchLeftBtn"));
			Destroy(GameObject.Find("TouchRightBtn"));
			Destroy(GameObject.Find("TouchRightTopBtn"));
			Cursor.visible = false;
		}
	}

	/// <summary>
	/// Losing focus drops pending away lives. Regaining focus recomputes them from the stored
	/// timestamp, so time spent outside the app counts toward lives.
	/// </summary>
	void OnApplicationFocus(bool hasFocus) {
		if (hasFocus) {
			RechargeLifeDuringAwayTime();
		} else {
			livesRecoveredDuringAwayTime = 0;
		}
	}

	/// <summary>
	/// Adds livesCharges times amountToRecover only while lives are below the cap for the current
	/// collectible count, then clamps the result to the cap. For example, with a cap of 5, an
	/// amountToRecover of 1 and 2 charges, 3 lives become 5, and 4 lives become 6 and are clamped
	/// to 5. The stamp is refreshed only when at least one charge was given. OnLifeRecharged fires
	/// even when nothing changed. _saveData must be non-null.
	/// </summary>
	public void UpdateAwayLivesCount(ushort livesCharges) {
		var count = _saveData.collectibleCount;
		var max = NecroSettings.SETTINGS.GetMaxLivesWonFreely(count);
		if (_saveData.currentLives < max) {
			_saveData.currentLives += (ushort)(livesCharges * NecroSettings.SETTINGS.amountToRecover);

			if (livesCharges>0) {
				PlayerPrefs.SetInt("LastPlayedTime", ElapsedTime.GetCurrentTimeInSeconds());
			}
			if (_saveData.currentLives > max) {
				_saveData.currentLives = (ushort)max;
			}
		}
		var lifeRecharged = OnLifeRecharged;
		if (lifeRecharged != null) {
			lifeRecharged();
		}
	}

	/// <summary>
	/// Whole intervals since the stamp become charges and the remainder becomes progress. With
	/// 1800-second intervals and 4000 seconds away, that is 2 charges and 400 seconds, so the timer
	/// restarts 400 seconds in. Without a stamp, the current time is stored and the timer starts
	/// fresh. If no save is loaded yet, the charges wait in livesRecoveredDuringAwayTime.
	/// </summary>
	public void RechargeLifeDuringAwayTime() {
		if (PlayerPrefs.HasKey("LastPlayedTime")) {
			int timeSinceLastSaveInSeconds = ElapsedTime.GetTimeSinceLastSaveInSeconds(PlayerPrefs.GetInt("LastPlayedTime"));
			Debug.Log("ELAPSED TIME: " + timeSinceLastSaveInSeconds);

			livesRecoveredDuringAwayTime = (ushort)(timeSinceLastSaveInSeconds / timeToRecoverLife);
			if (_saveData != null) {
				UpdateAwayLivesCount(livesRecoveredDuringAwayTime);
				livesRecoveredDuringAwayTime = 0;
			}
			currentTimeToRecoverLife = timeSinceLastSaveInSeconds % timeToRecoverLife;
			_timerStartTime = Time.unscaledTime - currentTimeToRecoverLife;
		} else {
			PlayerPrefs.SetInt("LastPlayedTime", ElapsedTime.GetCurrentTimeInSeconds());
			_timerStartTime = Time.unscaledTime;
		}
	}

	/// <summary>
	/// Runs from Awake and again from Reset, so each step copes with being repeated: an existing
	/// sound pool is reset rather than duplicated, and IAPPurchaser is created only when none is
	/// found.
	/// </summary>
	private void Init() {
		_cachedNecroSettings = NecroSettings.SETTINGS;
		timeToRecoverLife = NecroSettings.SETTINGS.TimeToRecoverLife * 3600f;
		ratedGame = PlayerPrefs.HasKey("rated");
		PoolSystem poolSystem = PoolDictionary.GetInstance((int)soundPoolSystem.PoolType);
		if (poolSystem != null) {
			poolSystem.ResetPool();
		} else {
			Instantiate(soundPoolSystem);
		}
		if (FindObjectOfType<IAPPurchaser>() == null) {
			// Passing the component type to the GameObject constructor attaches IAPPurchaser to
			// the new object.
			GameObject iapPurchaser = new GameObject("IAPPurchaser", new Type[] { typeof(IAPPurchaser) });
		}
      
		GameObject mainMenuCanvas = GameObject.Find("MainMenuCanvas");
		if (mainMenuUi == null && mainMenuCanvas != null) {
			mainMenuUi = mainMenuCanvas.GetComponent<MainMenuUiManager>();
		}
		// The FirstRun key makes the defaults apply only on the first run.
		if (!PlayerPrefs.HasKey("FirstRun")) {
			GameSettings.SetDefaults();
			PlayerPrefs.SetInt("FirstRun", 1);
		}
		// A null result is replaced by a new save holding InitialLives; assigning through the
		// SaveData property then applies any pending away lives.
		Singleton<PlatformManager>.instance.PlatformSaveLoad.Load(delegate(SaveData saveData) {
			if (saveData == null) {
				saveData = new SaveData {
					currentLives = NecroSettings.SETTINGS.InitialLives
				};
			}
			SaveData = saveData;
			// With the lives system disabled, the loaded save is marked infinite on every load.
			if (!NecroSettings.SETTINGS.enableLivesSystem) {
				_saveData.infiniteLives = true;
			}

			string currLevel = _saveData.currLevel;
			// When the current level has a recorded quick respawner, its position and camera state
			// replace the level's saved ones, the entry is written back into the dictionary, and
			// currLevel moves to the respawner's level if the names differ.
			if (!string.IsNullOrEmpty(currLevel) && _saveData.perLevelSaveDataDictionary.ContainsKey(currLevel)) {
				QuickRespawnerData lastQuickRespawner = _saveData.perLevelSaveDataDictionary[currLevel].lastQuickRespawner;
				// A respawn position of exactly (0, 0) is taken to mean no respawner was recorded.
				if (lastQuickRespawner.currentRespawnPos.x != 0.0f || lastQuickRespawner.currentRespawnPos.y != 0.0f) {
					PerLevelSaveData perLevelSaveData = _saveData.perLevelSaveDataDictionary[currLevel];
					perLevelSaveData.playerPosition = lastQuickRespawner.currentRespawnPos;
					perLevelSaveData.currCameraState = lastQuickRespawner.cameraState;
					_saveData.perLevelSaveDataDictionary[currLevel] = perLevelSaveData;
					if (!string.IsNullOrEmpty(lastQuickRespawner.levelName) && !currLevel.Equals(lastQuickRespawner.levelName)) {
						_saveData.currLevel = lastQuickRespawner.levelName;
					}
				}
			}
			UpdateLivesValue();
		});
		GameSettings.Load();     
		// Ties the target frame rate to the current screen refresh rate.
		Application.targetFrameRate = Screen.currentResolution.refreshRate;
		SetupInput();
		SceneManager.LoadSceneAsync("Screenshot", LoadSceneMode.Additive);
	}

	/// <summary>
	/// Recomputes the lives cap from the collectible count; Update compares against _maxLives
	/// through ShouldCountTime.
	/// </summary>
	public void UpdateLivesValue() {
		_dvds = this.SaveData.collectibleCount;
		_maxLives = _cachedNecroSettings.GetMaxLivesWonFreely(_dvds);
	}

	/// <summary>
	/// On non-mobile builds, mouse input and the EventSystem are turned off. Each action then gets
	/// keyboard and controller bindings, and some keys serve several actions; for example, Return
	/// triggers Pause, Confirm and Any.
	/// </summary>
	private void SetupInput() {
		var inControlInputModule = FindObjectOfType<InControlInputModule>();
		if (!PlatformUtils.IsMobileBuild) {
			Log.Debug("AllowMouseInput = false");
			inControlInputModule.allowMouseInput = false;
		}
			

		var eventSystem = FindObjectOfType<EventSystem>();
		if (!PlatformUtils.IsMobileBuild) {
			Log.Debug("EventSystem.enabled = false");
			eventSystem.sendNavigationEvents = false;
			eventSystem.enabled = false;
		}

		Input = new GeneralControlActions();
		Input.Pause.AddDefaultBinding(Key.Return);
		Input.Pause.AddDefaultBinding(Key.Escape);
		Input.Pause.AddDefaultBinding(InputControlType.Command);


		Input.Left.AddDefaultBinding(Key.LeftArrow);
		Input.Left.AddDefaultBinding(Key.A);
		Input.Left.AddDefaultBinding(InputControlType.DPadLeft);
		Input.Left.AddDefaultBinding(InputControlType.LeftStickLeft);

		Input.Right.AddDefaultBinding(Key.RightArrow);
		Input.Right.AddDefaultBinding(Key.D);
		Input.Right.AddDefaultBinding(InputControlType.DPadRight);
		Input.Right.AddDefaultBinding(InputControlType.LeftStickRight);

		Input.Up.AddDefaultBinding(Key.UpArrow);
		Input.Up.AddDefaultBinding(Key.LeftArrow);
		Input.Up.AddDefaultBinding(Key.W);
		Input.Up.AddDefaultBinding(Key.A);
		Input.Up.AddDefaultBinding(InputControlType.LeftStickUp);
		Input.Up.AddDefaultBinding(InputControlType.DPadUp);
		Input.Up.AddDefaultBinding(InputControlType.DPadLeft);
		Input.Up.AddDefaultBinding(InputControlType.LeftBumper);
		Input.Up.AddDefaultBinding(InputControlType.LeftTrigger);

		Input.Down.AddDefaultBinding(Key.DownArrow);
		Input.Down.AddDefaultBinding(Key.RightArrow);
		Input.Down.AddDefaultBinding(Key.S);
		Input.Down.AddDefaultBinding(Key.D);
		Input.Down.AddDefaultBinding(InputControlType.LeftStickDown);
		Input.Down.AddDefaultBinding(InputControlType.DPadDown);
		Input.Down.AddDefaultBinding(InputControlType.DPadRight);
		Input.Down.AddDefaultBinding(InputControlType.RightBumper);
		Input.Down.AddDefaultBinding(InputControlType.RightTrigger);

		Input.Confirm.AddDefaultBinding(Key.Return);
		Input.Confirm.AddDefaultBinding(InputControlType.Command);
		Input.Confirm.AddDefaultBinding(InputControlType.Action1);

		Input.Any.AddDefaultBinding(Key.Return);
		Input.Any.AddDefaultBinding(InputControlType.Action1);
		Input.Any.AddDefaultBinding(InputControlType.Action2);
		Input.Any.AddDefaultBinding(InputControlType.Action3);
		Input.Any.AddDefaultBinding(InputControlType.Action4);
		Input.Any.AddDefaultBinding(Key.UpArrow);
		Input.Any.AddDefaultBinding(Key.LeftArrow);
		Input.Any.AddDefaultBinding(Key.RightArrow);
		Input.Any.AddDefaultBinding(Key.W);
		Input.Any.AddDefaultBinding(Key.A);
		Input.Any.AddDefaultBinding(Key.D);
		Input.Any.AddDefaultBinding(InputControlType.LeftStickUp);
		Input.Any.AddDefaultBinding(InputControlType.DPadUp);
		Input.Any.AddDefaultBinding(Key.DownArrow);
		Input.Any.AddDefaultBinding(Key.S);
		Input.Any.AddDefaultBinding(InputControlType.LeftStickX);
		Input.Any.AddDefaultBinding(InputControlType.LeftStickY);
		Input.Any.AddDefaultBinding(InputControlType.RightStickX);
		Input.Any.AddDefaultBinding(InputControlType.RightStickY);
		Input.Any.AddDefaultBinding(InputControlType.DPadX);
		Input.Any.AddDefaultBinding(InputControlType.DPadY);
		Input.Any.AddDefaultBinding(InputControlType.LeftBumper);
		Input.Any.AddDefaultBinding(InputControlType.RightBumper);
		Input.Any.AddDefaultBinding(InputControlType.LeftTrigger);
		Input.Any.AddDefaultBinding(InputControlType.RightTrigger);
		Input.Any.AddDefaultBinding(InputControlType.Command);
		Input.Any.AddDefaultBinding(InputControlType.Menu);
		Input.Any.AddDefaultBinding(Key.Space);

		Input.Cancel.AddDefaultBinding(InputControlType.Action2);
	}

	/// <summary>
	/// Writes a new save that keeps only the lives count and the temporaryInfiniteLives,
	/// infiniteLives and hideAdds flags, so level progress starts over. Level2 loads when the menu
	/// fade finishes.
	/// </summary>
	public void StartNewGame() {
		if (this.SaveData != null) {
			SaveData saveDataToNewGame = new SaveData {
				currentLives = this.SaveData.currentLives,
				temporaryInfiniteLives = this.SaveData.temporaryInfiniteLives,
				infiniteLives = this.SaveData.infiniteLives,
				hideAdds = this.SaveData.hideAdds
			};
			Singleton<PlatformManager>.instance.PlatformSaveLoad.Save(saveDataToNewGame, null);
		} else {
			Singleton<PlatformManager>.instance.PlatformSaveLoad.Save(null, null);
		}
		GameObject mainMenuCanvas = GameObject.Find("MainMenuCanvas");
		if (mainMenuUi == null) {
			mainMenuUi = mainMenuCanvas.GetComponent<MainMenuUiManager>();
		}
		Log.Debug("NEW GAME");
		mainMenuUi.FlashWhiteAndFadeToBlack(_StartNewGame);
	}

	private void _StartNewGame() {
		Singleton<LevelManager>.instance.LoadLevel("Level2", true, true, 1);
	}

	public void ContinueGame() {
		GameObject mainMenuCanvas = GameObject.Find("MainMenuCanvas");
		if (mainMenuUi == null) {
			mainMenuUi = mainMenuCanvas.GetComponent<MainMenuUiManager>();
		}
		mainMenuUi.FlashWhiteAndFadeToBlack(_ContinueGame);
	}

	/// <summary>
	/// Loads whichever level the save records as current.
	/// </summary>
	private void _ContinueGame() {
		Singleton<LevelManager>.instance.LoadLevel(this.SaveData.currLevel, true, false, -1);
	}

	public void StartGameFromLevelScene() {
		Singleton<LevelManager>.instance.LoadCommon();
	}

	public void QuitGame() {
		Application.Quit();
	}

	/// <summary>
	/// Forces a garbage collection, stops the music and sound coroutines, kills all tweens, then
	/// reruns Init and re-enables the touch buttons.
	/// </summary>
	internal void Reset() {
		GC.Collect();
		Singleton<SoundManager>.instance.StopMusicTheme();
		Singleton<SoundManager>.instance.StopAllCoroutines();
		DOTween.KillAll();
		Init();
		EnableTouchButtons();
		HackForceFixed = false;
	}

	/// <summary>
	/// Grants one charge, restarts the interval from now and saves.
	/// </summary>
	void IncreaseLife() {
		UpdateAwayLivesCount(1);
		currentTimeToRecoverLife = 0;
		_timerStartTime = Time.unscaledTime;
		Singleton<PlatformManager>.instance.PlatformSaveLoad.Save(_saveData, null);
	}

	/// <summary>
	/// After an interval passes, a life is granted only when the save system is idle; while it is
	/// busy, the method returns early and tries again next frame. At the lives cap, the start time
	/// is pinned to now so no progress builds up. When counting resumes, LastPlayedTime is
	/// refreshed, so time spent at full lives is not credited later.
	/// </summary>
	void Update() {
		currentTimeToRecoverLife = Time.unscaledTime - _timerStartTime;
		if (currentTimeToRecoverLife > timeToRecoverLife) {
			if (!Singleton<PlatformManager>.instance.PlatformSaveLoad.IsBusy()) {
				IncreaseLife();
			} else {
				return;
			}
		}
		var shouldCount = ShouldCountTime();
		if (!shouldCount) {
			_timerStartTime = Time.unscaledTime;
		}
		if (shouldCount && !_isCountingLivesTime) {
			PlayerPrefs.SetInt("LastPlayedTime", ElapsedTime.GetCurrentTimeInSeconds());
		}
		_isCountingLivesTime = shouldCount;
	}

	/// <summary>
	/// Uses the in-game lives count while a GameManager exists, otherwise the saved count; with
	/// neither, it returns false.
	/// </summary>
	bool ShouldCountTime() {
		if (!Singleton<GameManager>.IsNull()) {
			return Singleton<GameManager>.instance.CurrentLives < _maxLives;            
		} else {
			return this._saveData != null && this._saveData.currentLives < _maxLives;
		}
	}

	internal void StartTerrysDream() {
		GameObject mainMenuCanvas = GameObject.Find("MainMenuCanvas");
		if (mainMenuUi == null) {
			mainMenuUi = mainMenuCanvas.GetComponent<MainMenuUiManager>();
		}
		mainMenuUi.FlashWhiteAndFadeToBlack(delegate {
			Singleton<LevelManager>.instance.LoadLevel("Level7", true, true, 1);
		});
	}

	/// <summary>
	/// Both toggles expect every element of touchButtons to be assigned.
	/// </summary>
	public void DisableTouchButtons() {
		for (int i = 0; i < touchButtons.Length; i++) {
			touchButtons[i].SetActive(false);
		}
	}

	public void EnableTouchButtons() {
		for (int i = 0; i < touchButtons.Length; i++) {
			touchButtons[i].SetActive(true);
		}
	}

	/// <summary>
	/// Quits the application only outside the editor; in the editor it does nothing.
	/// </summary>
	public static void Quit() {
		if (Application.isEditor) {
		} else {
			Application.Quit();
		}
	}

	public delegate void LifeRecharged();
}
