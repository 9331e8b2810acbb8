// Menu, options, lives, store, ads, pause, rate popup and screenshot, driven as the start drives them.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Cat.IO;
using InControl;
using Stores;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the menu or Level2 on the test's data folder, sometimes over a save and prefs prepared by
/// Given, then types clicks, held keys and device and app events. It checks the screen, the save
/// file, PlayerPrefs and the engine log. Given resets the engine and writes the save before Boot
/// reads it, and Save reads the file again on each use. Shown takes an object's line from
/// Engine.Dump by matching the name followed by " (", so LivesClock does not match LivesClockText;
/// null means the object is not shown.
/// </summary>
public class MenuTests : GameTest
{
	string SavePath => Path.Combine(DataPath, "necro.sav");
	SaveData Save => SaveFile.Read(SavePath);
	static ApplicationManager App => ApplicationManager.instance;
	static GameManager Gm => GameManager.instance;
	static AudioSource Music => SoundManager.instance.GetComponent<AudioSource>();

	// The screen line of an active object ("Name (x, y) ..."), null when it is not shown.
	static string Shown(string name) => Engine.Dump().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(name + " ("));

	// Before the boot: a save with these lives (and more), and prefs.
	void Given(ushort lives, Action<SaveData> more = null, Action prefs = null)
	{
		Engine.Reset(DataPath);
		SaveData s = new SaveData { currentLives = lives };
		more?.Invoke(s);
		SaveFile.Write(SavePath, s);
		prefs?.Invoke();
	}

	[Fact]
	public void Boots()
	{
		Boot(null, false, "120");
		// A first boot with no save starts at 5 lives, writes them to the save and sets the
		// first-run and music volume prefs.
		Assert.Contains("text=\"x 5\"", Shown("LivesText"));
		Assert.Equal(5, Save.currentLives);
		Assert.Equal(1, PlayerPrefs.GetInt("FirstRun"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.True(PlayerPrefs.HasKey("LastPlayedTime"));
		Assert.Equal("MainIntro", Music.clip.name);
		Assert.True(Music.isPlaying);
		Assert.NotNull(Shown("Screenshot"));
		Assert.Single(Engine.LogLines, l => l.Contains("AppsFlyer: trackAppLaunch"));
		Assert.True(Logged("Purchasing: initialized with 5 products"));
		Assert.True(Logged("showSplash"));
		// The logo's line, position included, is taken now and must differ 30 frames later, which
		// shows that the logo moves.
		string logo = Shown("Logo");
		Type("30");
		Assert.NotEqual(logo, Shown("Logo"));
	}

	[Fact]
	public void NewGameThenContinue()
	{
		Boot(null, false, "120");
		Assert.Null(Shown("ContinueButton"));
		Type("click NewGameButton", "90");
		Assert.Equal("Level2", LevelManager.instance.currLevelName);
		Assert.False(Gm.paused);
		Assert.True(Logged("hideBanner"));
		// Walking right for 150 frames reaches the respawner at x 9, which saves; continuing after
		// a reboot then restores the player at (9, 0.5) without DVD1.
		Type("150 RightArrow", "30");
		Boot(null, false, "120", "click ContinueButton", "90");
		Assert.Contains("(9, 0.5)", Shown("Player1"));
		Assert.Null(Shown("DVD1"));
	}

	[Fact]
	public void NewGameAsksFirstAndKeepsOnlyLivesAndPurchases()
	{
		Given(3, s => { s.currLevel = "Level2"; s.deathCount = 9; s.hideAdds = true; });
		Boot(null, false, "120", "click NewGameButton");
		Assert.NotNull(Shown("ConfirmationText"));
		Type("click ConfirmNoButton");
		Assert.Null(Shown("ConfirmationDialog"));
		Type("click NewGameButton", "click ConfirmYesButton", "90");
		Assert.Equal("Level2", LevelManager.instance.currLevelName);
		// The new game keeps the 3 lives and the no-ads purchase but sets the death count back to
		// 0.
		Assert.Equal((3, 0, true), (Save.currentLives, Save.deathCount, Save.hideAdds));
	}

	[Theory]
	[InlineData(0, false, "button(off)")]
	[InlineData(0, true, "button")]
	public void ContinueNeedsLives(int lives, bool infinite, string state)
	{
		Given((ushort)lives, s => { s.currLevel = "Level2"; s.infiniteLives = infinite; });
		Boot(null, false, "60");
		// The dump line ends with the control kind, with "(off)" when the control cannot be used;
		// no lives and no infinite lives give the off state.
		Assert.EndsWith(state, Shown("ContinueButton"));
	}

	[Fact]
	public void BonusOnlyWhenUnlocked()
	{
		Boot(null, false, "60");
		Assert.Null(Shown("BonusButton"));
		PlayerPrefs.SetInt("GameBeaten", 1);
		Boot(null, false, "60", "click BonusButton", "90");
		Assert.Equal("Level7", LevelManager.instance.currLevelName);
	}

	[Fact]
	public void SignInLeaderboardBannerQuit()
	{
		Boot(null, false, "60", "click LeaderboardButton", "click QuitButton");
		Assert.True(Logged("Social: signed in") && Logged("loadAndPresentBanner") && Logged("Social: show leaderboard"));
		Assert.True(Engine.QuitRequested);
	}

	[Theory]
	[InlineData(false, "TouchHint", "KeysHint")]
	[InlineData(true, "KeysHint", "TouchHint")]
	public void PlatformOnlyObjects(bool standalone, string shown, string hidden)
	{
		Boot(null, standalone, "2");
		Assert.NotNull(Shown(shown));
		Assert.Null(Shown(hidden));
	}

	[Fact]
	public void MenuOptions()
	{
		Boot(null, false, "60", "click OptionsButton", "slide MusicSlider 0.4", "slide SfxSlider 0.8", "click VibrationToggle", "click VsyncToggle", "click LanguageRightButton");
		Assert.Equal((0.4f, 0.8f, 1, 1), (PlayerPrefs.GetFloat("MusicVolume"), PlayerPrefs.GetFloat("SFXVolume"), PlayerPrefs.GetInt("TouchVibration"), PlayerPrefs.GetInt("Vsync")));
		// Music plays at a quarter of the slider value: 0.4 gives 0.1, just as
		// StoredVolumesAppliedAtAQuarter finds 0.2 for 0.8.
		Assert.Equal(0.1f, Music.volume, 3);
		Assert.Equal(1, QualitySettings.vSyncCount);
		Assert.True(Logged("Vibration: vibrate heavy"));
		Assert.Contains("Portuguese", Shown("LanguageLabel"));
		Assert.Equal("Portuguese", LocalizationManager.instance.Language);
		Type("click OptionsBackButton");
		Assert.Null(Shown("OptionsScreen"));
	}

	[Fact]
	public void ThumbControlRebindsThePlayer()
	{
		Boot("Level2", false, "30", "device attach", "click PauseButton", "click PauseThumbControlToggle", "click ResumeButton");
		Assert.Equal(1, PlayerPrefs.GetInt("ThumbControl"));
		// With thumb control on, holding Action2 on the attached device for 30 frames moves the
		// player right, past x 0.5.
		InputManager.ActiveDevice.SetValue(InputControlType.Action2, 1);
		Type("30");
		Assert.True(Gm.PlayerController.transform.position.x > 0.5f);
	}

	[Fact]
	public void Pauses()
	{
		Boot("Level2", false, "30");
		// A theme is started so that there is music for the pause to stop.
		SoundManager.instance.PlayMusicTheme(AudioClip.Create("Theme", 44100, 1, 44100, false));
		Type("click PauseButton");
		Assert.NotNull(Shown("PauseOptionsScreen"));
		Assert.True(Gm.paused && Time.timeScale == 0 && !Music.isPlaying);
		Type("click ResumeButton");
		Assert.Null(Shown("PauseOptionsScreen"));
		Assert.True(!Gm.paused && Time.timeScale == 1 && Music.isPlaying);
	}

	[Fact]
	public void GamepadUnplugPauses()
	{
		Boot("Level2", true, "30", "device attach", "device detach");
		Assert.NotNull(Shown("PauseOptionsScreen"));
		Assert.True(Gm.paused);
	}

	// Each key held one frame, then the menu's 0.1 s wait.
	void Keys(params string[] keys)
	{
		// 8 frames of 1/60 s make 0.133 s, just past the 0.1 s wait.
		foreach (string k in keys) Type("1 " + k, "8");
	}

	[Fact]
	public void DesktopPauseKeys()
	{
		Boot("Level2", true, "30", "device attach");
		// The keys walk the pause menu starting from Escape; afterwards the music is at 0.8, vsync
		// is on and the language is Portuguese.
		Keys("Escape", "LeftArrow", "DownArrow", "DownArrow", "DownArrow", "Return", "DownArrow", "DownArrow", "RightArrow", "DownArrow", "LeftArrow");
		Assert.True(Gm.paused);
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("MusicVolume"), 3);
		Assert.Equal(1, QualitySettings.vSyncCount);
		Assert.Equal("Portuguese", LocalizationManager.instance.Language);
		Keys("Escape");
		Assert.False(Gm.paused);
		Assert.Null(Shown("PauseOptionsScreen"));
		Keys("Escape");
		Assert.True(Gm.paused);
		InputManager.ActiveDevice.SetValue(InputControlType.Action2, 1);
		Type("2");
		Assert.False(Gm.paused);
	}

	/// <summary>
	/// Sixty frames of walking left, which these tests use to kill the player in Level2.
	/// </summary>
	const string Die = "60 LeftArrow";

	[Fact]
	public void RespawnCostsALife()
	{
		Boot("Level2", false, "30", Die, "30");
		Assert.Contains("text=\"x 4\"", Shown("GameLivesText"));
		Assert.Equal(4, Save.currentLives);
		Assert.Equal(1, Gm.deathCounter);
	}

	[Fact]
	public void NoLifePopupUntilALifeComesBack()
	{
		Given(1);
		// Dying on the last life leaves 0: the no-life popup and its clock show, and the game
		// stays paused even through a pause and resume, with the player unable to move.
		Boot("Level2", false, "30", Die, "30");
		Assert.NotNull(Shown("NoLifePopup"));
		Assert.NotNull(Shown("LivesClock"));
		Assert.True(Gm.paused);
		float x = Gm.PlayerController.transform.position.x;
		Type("click PauseButton", "click ResumeButton", "30 RightArrow");
		Assert.True(Gm.paused && Shown("PauseOptionsScreen") == null);
		Assert.Equal(x, Gm.PlayerController.transform.position.x);
		// Marks the last play 1800 s ago; on resume the time away gives back one life and the
		// popup closes.
		PlayerPrefs.SetInt("LastPlayedTime", ElapsedTime.GetCurrentTimeInSeconds() - 1800);
		Type("app pause", "app resume");
		Assert.Null(Shown("NoLifePopup"));
		Assert.Contains("text=\"x 1\"", Shown("GameLivesText"));
		Assert.False(Gm.paused);
	}

	[Fact]
	public void AwayTimeBringsLivesBack()
	{
		Given(2);
		Boot(null, false, "10");
		// Being away 4000 s brings two lives, taking 2 to 4; with one life per 1800 s, as
		// NoLifePopupUntilALifeComesBack fits, 400 s are left over, so the clock shows 1400 s,
		// 23:20, until the next life.
		PlayerPrefs.SetInt("LastPlayedTime", PlayerPrefs.GetInt("LastPlayedTime") - 4000);
		Type("app pause", "app resume", "1");
		Assert.Contains("text=\"x 4\"", Shown("LivesText"));
		Assert.Contains("text=\"23:", Shown("LivesClockText"));
	}

	[Fact]
	public void InfiniteLivesShowDashes()
	{
		Given(0, s => s.infiniteLives = true);
		Boot(null, false, "10");
		Assert.Contains("text=\"x --\"", Shown("LivesText"));
		Assert.Null(Shown("StoreSideButtons"));
		Assert.Null(Shown("LivesClock"));
	}

	// Lives 3 of at most 5 (no DVDs).
	[Theory]
	[InlineData(3, 4, 5)]
	[InlineData(6, 1, 6)]
	public void AwayLivesCapped(int lives, int charges, int expected)
	{
		Given((ushort)lives);
		Boot(null, false, "1");
		// The cap is 5: 3 plus 4 gives 5, while 6 lives, already above the cap, stay at 6 after
		// one more charge.
		App.UpdateAwayLivesCount((ushort)charges);
		Assert.Equal(expected, App.SaveData.currentLives);
	}

	[Fact]
	public void StoreBuysOnlyWhenPaid()
	{
		Given(2);
		Boot(null, false, "10", "click BuyLivesButton");
		// Clicking buy alone is declined; lives change only after Pay, from 2 plus 10 to 12.
		Assert.True(Logged("purchase necro_lives declined"));
		Assert.Contains("text=\"x 2\"", Shown("LivesText"));
		Pay(StoreProducts.Lives);
		Type("1");
		Assert.Contains("text=\"x 12\"", Shown("LivesText"));
		Assert.Equal(12, Save.currentLives);
	}

	[Theory]
	[InlineData(StoreProducts.NoAds, "x 7")]
	[InlineData(StoreProducts.TemporaryInfiniteLives, "x --")]
	[InlineData(StoreProducts.InfiniteLives, "x --")]
	public void PaidPurchases(string product, string lives)
	{
		Given(2);
		Boot(null, false, "10");
		Pay(product);
		// Each product sets only its own flag in the save; NoAds also adds five lives, taking 2 to
		// 7, and both infinite products show dashes.
		Type("1");
		Assert.Contains(lives, Shown("LivesText"));
		SaveData s = Save;
		Assert.Equal(product == StoreProducts.NoAds, s.hideAdds);
		Assert.Equal(product == StoreProducts.TemporaryInfiniteLives, s.temporaryInfiniteLives);
		Assert.Equal(product == StoreProducts.InfiniteLives, s.infiniteLives);
	}

	[Fact]
	public void VideoAddsLives()
	{
		Given(1);
		// The video adds three lives within 70 frames, taking 1 to 4.
		Boot(null, false, "10", "click WatchVideoButton", "70");
		Assert.True(Logged("showRewardVideoAD"));
		Assert.Contains("text=\"x 4\"", Shown("LivesText"));
	}

	[Fact]
	public void FullGameOnlyThroughBilling()
	{
		// Clicking unlock alone leaves the game locked; only Pay unlocks it, and the unlock holds
		// after the next boot.
		Boot(null, false, "10", "click UnlockButton");
		Assert.NotNull(Shown("UnlockButton"));
		Assert.False(GameSettings.IsGameUnlocked);
		Pay(StoreProducts.FullGame);
		Type("1");
		Assert.Null(Shown("UnlockButton"));
		Boot(null, false, "10");
		Assert.Null(Shown("UnlockButton"));
	}

	[Fact]
	public void InterstitialAfterRespawnAtMostEvery90s()
	{
		Boot("Level2", false, "30", Die, "30");
		// The first death only loads an interstitial; 5400 frames, 90 s at 60 frames a second,
		// must pass before the next death shows one.
		Assert.True(Logged("loadInterstitial") && !Logged("showInterstitial"));
		Type("5400", Die);
		Assert.True(Logged("showInterstitial"));
		// An interstitial on screen pauses the game and stops time until it is dismissed 70 frames
		// later.
		Assert.True(Gm.paused && Time.timeScale == 0);
		Type("70");
		Assert.True(Logged("interstitialADDismiss"));
		Assert.True(!Gm.paused && Time.timeScale == 1);
	}

	[Fact]
	public void NoInterstitialWhenAdsHidden()
	{
		Given(5, s => s.hideAdds = true);
		Boot("Level2", false, "5400", Die, "30");
		// Contains is case-sensitive, so "Interstitial" matches loadInterstitial and
		// showInterstitial but not interstitialADDismiss.
		Assert.False(Logged("Interstitial"));
	}

	void Retries(int n)
	{
		for (int i = 0; i < n; i++) Type("click PauseButton", "click RetryButton", "40");
	}

	[Theory]
	[InlineData("RateButton", 1)]
	[InlineData("RateCloseButton", 0)]
	public void RatePopupAfterTenLives(string button, int rated)
	{
		// Twenty lives leave room for the ten retries.
		Given(20);
		Boot("Level2", false, "30");
		Retries(9);
		Assert.Null(Shown("RatePopup"));
		Retries(1);
		Assert.NotNull(Shown("RatePopup"));
		Assert.True(Gm.paused);
		Type("click " + button);
		Assert.Null(Shown("RatePopup"));
		Assert.False(Gm.paused);
		// The rate button sets rated to 1 and logs the store page; the close button leaves rated
		// at 0 and logs nothing.
		Assert.Equal(rated, PlayerPrefs.GetInt("rated"));
		Assert.Equal(rated == 1, Logged("market://details"));
	}

	[Fact]
	public void NoRatePopupOnceRated()
	{
		Given(20, null, () => PlayerPrefs.SetInt("rated", 1));
		Boot("Level2", false, "30");
		Retries(10);
		Assert.Null(Shown("RatePopup"));
	}

	// Shares the screenshot and gives its texts; the PNG is written and handed to the share sheet.
	(string deaths, string progress) Shot(string button)
	{
		Type("click " + button);
		// The shot is written into the temporary cache, and its first four bytes must mark it as a
		// PNG.
		string png = Path.Combine(Application.temporaryCachePath, "shared img.png");
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
		Assert.True(Logged("NativeShare: share " + png));
		return (Find<UnityEngine.UI.Text>("DeathsCount").text, Find<UnityEngine.UI.Text>("Progress").text);
	}

	[Fact]
	public void ScreenshotFromPause()
	{
		Boot("Level2", false, "30", "240 RightArrow");
		Retries(1);
		Type("click PauseButton");
		Assert.Equal(("1", "10.00 %"), Shot("PauseShareButton"));
	}

	[Fact]
	public void ScreenshotFromMenuReadsTheSave()
	{
		// The menu's share reads the save: a death count of 7, and lastCheckpoint 2 shown as 20.00
		// %.
		Given(5, s => { s.deathCount = 7; s.lastCheckpoint = 2; });
		Boot(null, false, "10");
		Assert.Equal(("7", "20.00 %"), Shot("ShareButton"));
	}

	[Fact]
	public void LoadingCameraLetsGoWhenDestroyed()
	{
		Boot(null, false, "1");
		Boot(null, false, "1");
		// OnWillChangeLevel is a private static field read by reflection; it survives the second
		// boot, so a single listener means the first boot's listener was removed.
		Delegate listeners = (Delegate)typeof(LevelManager).GetField("OnWillChangeLevel", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Single(listeners.GetInvocationList());
	}

	[Fact]
	public void BestTimeResentAsFloat()
	{
		Given(5, null, () => { PlayerPrefs.SetFloat("BestTime", 123.5f); PlayerPrefs.SetInt("SentLeaderboard", 0); });
		Boot(null, false, "1");
		// The best time is sent as a whole number, times 1000, so 123.5 gives 123500;
		// SentLeaderboard then becomes 1.
		Assert.True(Logged("Social: score 123500 to best_time"));
		Assert.Equal(1, PlayerPrefs.GetInt("SentLeaderboard"));
	}

	[Fact]
	public void StoredVolumesAppliedAtAQuarter()
	{
		// FirstRun 1 marks the prefs as already set up, as Boots shows the first boot writing, so
		// the stored 0.8 is used and played at a quarter, 0.2.
		Given(5, null, () => { PlayerPrefs.SetInt("FirstRun", 1); PlayerPrefs.SetFloat("MusicVolume", 0.8f); });
		Boot(null, false, "1");
		Assert.Equal(0.2f, Music.volume, 3);
	}

	// Two downs 1/30 s apart move the cursor once (to the effects slider), and only on the desktop.
	[Theory]
	[InlineData(false, 1f)]
	[InlineData(true, 0.9f)]
	public void MenuKeysOnlyOnDesktopAndOncePer01s(bool standalone, float sfx)
	{
		Boot("Level2", standalone, "30");
		Gm.PauseGameMenu();
		// The first 8 frames let the wait pass; the second down comes two frames, 1/30 s, after
		// the first and is dropped; after 8 more frames, Left lowers the effects volume from 1 to
		// 0.9, on the desktop only.
		Type("8", "1 DownArrow", "1", "1 DownArrow", "8", "1 LeftArrow", "1");
		Assert.Equal(sfx, PlayerPrefs.GetFloat("SFXVolume"), 3);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FullGameLiftsTheDemoWall(bool paid)
	{
		Boot("Level2", false, "30");
		if (paid) Pay(StoreProducts.FullGame);
		// Starts at x 129.5; walking right for 30 frames reaches the demo wall, where a locked
		// game shows DemoScreen.
		Gm.SetPlayerPosition(new Vector3(129.5f, 0.52f, 0));
		Type("30 RightArrow");
		Assert.Equal(!paid, Shown("DemoScreen") != null);
		// Locked, play holds at the wall; closing the screen sends the player back to his respawner.
		Type("click PauseButton", "click ResumeButton", "300 RightArrow");
		Assert.Equal(paid ? "Level3" : "Level2", LevelManager.instance.currLevelName);
		Type("click DemoCloseButton", "300 RightArrow");
		Assert.Equal((paid ? "Level3" : "Level2", true), (LevelManager.instance.currLevelName, Gm.PlayerController.transform.position.x < 131));
		// The start opens a level past the wall only with the full game; else the main menu.
		Boot("Level3", false, "30");
		Assert.Equal(!paid, Shown("NewGameButton") != null);
	}
}
