// Saving, levels, endings, camera, checkpoints, culling, fireballs, debug tools and small components, driven through the start's scenes.
using System.IO;
using System.Linq;
using Cat.CatCulling;
using Cat.GameManagement;
using DebugUtils;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;
using Xunit;
using Mode = DebugUtils.MonobehaviourEventDebugger.EDebugMode;

/// <summary>
/// Runs the game's levels through Boot and typed input lines, then checks the game's singletons,
/// scene objects found by name and the engine log. A number in a typed line runs that many frames,
/// and a key name after it is held through them; other lines are commands such as a click. Most
/// tests begin with Play, then use At to stand the player on a named object and let frames pass so
/// that the object reacts. Saved reads the save back through the platform's loader.
/// </summary>
public class LevelTests : GameTest
{
	/// <summary>
	/// These accessors look up the singletons on each use, so they follow the objects of whichever
	/// engine the last Boot started.
	/// </summary>
	static GameManager G => Singleton<GameManager>.instance;
	static Transform P => G.PlayerController.transform;
	static Transform Cam => Camera.main.transform;
	static LevelManager LM => Singleton<LevelManager>.instance;
	/// <summary>
	/// True when GameObject.Find returns an object of that name; tests use it to tell whether a
	/// pickup was taken, a popup opened or a spawned object went away.
	/// </summary>
	static bool On(string name) => GameObject.Find(name) != null;
	static T C<T>(string name) where T : Component => Find<T>(name);
	/// <summary>
	/// Rounds to one decimal so that eased camera positions compare exactly; 15.46, for example,
	/// becomes 15.5.
	/// </summary>
	static float R(float v) => (float)System.Math.Round(v, 1);

	/// <summary>
	/// Level2 needs no purchase, while the start opens any other level only once the full game is
	/// owned, as FullGameLiftsTheDemoWall checks.
	/// </summary>
	void Play(string level = "Level2")
	{
		if (level != "Level2")
		{
			// Past the demo wall: the full game, paid by the test's own call.
			Boot(null, false, "2");
			Pay(Stores.StoreProducts.FullGame);
		}
		// The 20 frames cover the opening zoom: CameraFollowsPansZoomsAndHalts finds the game
		// paused after 3 frames and playing after 20. This second Boot relies on the purchase made
		// under the first one lasting across boots.
		Boot(level, false, "20");
	}

	// Puts the player on the object, standing at y, and runs the frames.
	void At(string name, int frames = 3, float y = 0.5f)
	{
		// Sets the world position directly and takes only the object's x, so the player lands on
		// the object wherever it sits; the frames typed next let it react.
		P.position = new Vector3(GameObject.Find(name).transform.position.x, y, 0);
		Type(frames.ToString());
	}

	/// <summary>
	/// Load passes its data to a callback, and d is read right after that call, so this relies on
	/// the callback running before Load returns; with nothing saved, the result is null.
	/// </summary>
	static SaveData Saved()
	{
		SaveData d = null;
		Singleton<PlatformManager>.instance.PlatformSaveLoad.Load(s => d = s);
		return d;
	}

	// ---- saving ----

	[Fact]
	public void AutosaveAndRespawnerSaveAndContinueResumesThere()
	{
		Play();
		At("DVD1");
		// DVD1 is picked up but not saved yet; the AutoSave reached next writes the count of 1 and
		// removes itself.
		Assert.Equal(0, Saved().collectibleCount);
		At("AutoSave");
		Assert.Equal(1, Saved().collectibleCount);
		Assert.False(On("AutoSave"));
		At("QuickRespawner1");
		Assert.Equal(9f, Saved().perLevelSaveDataDictionary["Level2"].lastQuickRespawner.currentRespawnPos.x);
		At("DVD2");
		// DVD2 was taken after the last save, so continuing from a fresh menu boot restores x 9
		// and one DVD, puts DVD2 back in the scene and leaves out the saved pickups.
		Boot(null, false, "60", "click ContinueButton", "120");
		Assert.Equal(("Level2", 9f, 1, false), (LM.currLevelName, P.position.x, (int)G.DvdsCollected, G.paused));
		Assert.False(On("DVD1") || On("AutoSave"));
		Assert.True(On("DVD2"));
	}

	[Fact]
	public void NoSaveOrAnUnreadableOneStartsOver()
	{
		Boot(null, false, "5");
		// Saving null clears what is stored, after which Saved gives null.
		Singleton<PlatformManager>.instance.PlatformSaveLoad.Save(null, null);
		Assert.Null(Saved());
		// An unreadable file: the game starts over with the initial lives.
		File.WriteAllText(Path.Combine(DataPath, "necro.sav"), "garbage");
		Boot(null, false, "60");
		Assert.True(Logged("Could not read the save"));
		Assert.Contains("LivesText (300, 250) text=\"x 5\"", Engine.Dump());
	}

	[Fact]
	public void LevelLoadPlacesPlayerAtSpawnerOrWhereSaveSays()
	{
		Play();
		At("QuickRespawner1");
		At("DVD2");
		// As the asserts show, a last argument of -1 places the player at the saved respawner with
		// the saved DVD count, and 1 places him at the scene's spawn at x 0; each load needs
		// frames before the check.
		LM.LoadLevel("Level2", false, false, -1);
		Type("30");
		Assert.Equal((9f, 1), (P.position.x, (int)G.DvdsCollected));
		LM.LoadLevel("Level2", false, false, 1);
		Type("30");
		Assert.Equal(0f, P.position.x);
		// No save for the level yet: the scene's own spawn.
		LM.LoadLevel("Level3", false, false, -1);
		Type("30");
		Assert.Equal(("Level3", 0f), (LM.currLevelName, P.position.x));
	}

	[Fact]
	public void RespawnUndoesWhatWasNotCommitted()
	{
		Play();
		At("QuickRespawner1");
		At("DVD2");
		// Forty frames on the switch let it unlock and move LockedDoor1, and none of that is saved
		// yet.
		At("DoorSwitch1", 40);
		// Retry returns to QuickRespawner1 at x 9 and undoes everything after it: DVD2 comes back,
		// the switch is locked again and the door is back at y 1.5.
		G.Retry();
		Type("120");
		Assert.Equal((9f, 0, true, true, 1.5f), (P.position.x, (int)G.DvdsCollected, C<DoorSwitch>("DoorSwitch1").locked, C<DoorLockedBaseBehaviour>("LockedDoor1").isLocked, C<Transform>("LockedDoor1").position.y));
		Assert.True(On("DVD2"));
		At("DoorSwitch1", 40);
		// Standing at y 3 on QuickRespawner2 commits the opened door, so the next Retry starts at
		// x 86 and keeps the door unlocked at y 5.
		At("QuickRespawner2", 3, 3);
		G.Retry();
		Type("120");
		Assert.Equal((86f, false, 5f), (P.position.x, C<DoorLockedBaseBehaviour>("LockedDoor1").isLocked, C<Transform>("LockedDoor1").position.y));
	}

	// ---- levels and endings ----

	[Fact]
	public void PortalLoadsItsLevelAndEntranceWarpsBack()
	{
		Play();
		Assert.Equal(("Level2", 0f, false), (LM.currLevelName, P.position.x, G.paused));
		// One frame on the portal starts the load, which LoadingCamera shows; the camera is gone
		// once Level3 has loaded 30 frames later.
		At("Portal", 1);
		Assert.True(On("LoadingCamera"));
		Type("30");
		Assert.Equal(("Level3", 0f, false, false), (LM.currLevelName, P.position.x, G.paused, On("LoadingCamera")));
		Assert.Equal("Level3", Saved().currLevel);
		At("NecrowarpEntrance", 90);
		Assert.Equal(("Level2", 0f, false), (LM.currLevelName, P.position.x, G.paused));
		// Exactly one OnDeviceDetached line is expected after two level loads; a handler
		// subscribed again on each load would log more than one.
		Type("device attach", "device detach");
		Assert.Single(Engine.LogLines, l => l.Contains("OnDeviceDetached"));
	}

	[Fact]
	public void EarthWarpEndsTheGameAndShowsBonus()
	{
		Boot(null, false, "60");
		Assert.False(On("BonusButton"));
		Type("click NewGameButton", "120");
		// Thirty frames on the portal both enter Level3 and finish loading it, and NecrowarpEarth
		// is in that level.
		At("Portal", 30);
		At("NecrowarpEarth");
		Assert.True(G.paused);
		Assert.True(Logged("Social: score") && Logged("Social: achievement"));
		// Beating the game lasts across boots, so the menu now shows the button that
		// BonusOnlyWhenUnlocked reveals by setting GameBeaten.
		Boot(null, false, "60");
		Assert.True(On("BonusButton"));
	}

	[Fact]
	public void DreamWarpShowsSlidesAndStripsPowerUps()
	{
		Play("Level7");
		// The armored power-up is set first so the asserts can see the warp take it away.
		G.PlayerController.SetPupLevel(PowerUpLevels.ArmoredSuit, false);
		At("NecrowarpDream");
		Assert.True(On("EndSlide1"));
		// The power-up is kept while the first slide shows and is stripped by the time EndSlide2
		// closes, 360 frames after the warp.
		Type("180");
		Assert.Equal((true, PowerUpLevels.ArmoredSuit), (On("EndSlide2"), G.PlayerController.PupLevel));
		Type("180");
		Assert.Equal((false, PowerUpLevels.None), (On("EndSlide2"), G.PlayerController.PupLevel));
	}

	[Fact]
	public void ImpossibleEnderShakesWhitensAndEndsTheGame()
	{
		Play("Level7");
		// Placing the player at x 137 of Level7 sets off the ender, and 150 frames give it time to
		// whiten the screen and show the first end slide.
		P.position = new Vector3(137, 0, 0);
		Type("150");
		Assert.True(On("WhiteCourtain") && On("TerryEndSlide1"));
		// No best time is stored yet, so this run's play time is written as the best.
		Assert.Equal(G.playTime, PlayerPrefs.GetFloat("BestTime"));
		// Samples the camera's x offset from the player over 20 single frames; a shake must put
		// the offset on both sides at some point.
		float[] x = Enumerable.Range(0, 20).Select(i => { Type("1"); return Cam.position.x - P.position.x; }).ToArray();
		Assert.Contains(x, d => d > 0);
		Assert.Contains(x, d => d < 0);
	}

	[Theory]
	[InlineData(0.1f, true)]
	[InlineData(999f, false)]
	public void ImpossibleEndKeepsTheBestTime(float stored, bool kept)
	{
		Play("Level7");
		PlayerPrefs.SetFloat("BestTime", stored);
		P.position = new Vector3(137, -3, 0);
		Type("30");
		// The lower stored time wins: 0.1 is kept, and 999 is replaced with this run's play time.
		Assert.Equal(kept ? stored : G.playTime, PlayerPrefs.GetFloat("BestTime"));
	}

	// ---- camera ----

	[Fact]
	public void CameraFollowsPansZoomsAndHalts()
	{
		Boot("Level2", false, "3");
		// Three frames in, the orthographic size is still 1000 and the game is paused; by frame 20
		// the size is 5 and play runs, which is why Play waits 20 frames.
		Assert.Equal((1000f, true), (Camera.main.orthographicSize, G.paused));
		Type("17");
		Assert.Equal((5f, false), (Camera.main.orthographicSize, G.paused));
		Type("60 RightArrow");
		Assert.InRange(Cam.position.x, 2f, P.position.x);
		At("CameraPanner", 15);
		Assert.InRange(Cam.position.y, 0.5f, 1f);
		Type("60");
		Assert.Equal((15.5f, 1.5f), (R(Cam.position.x), R(Cam.position.y)));
		At("CameraZoomerIn", 70);
		Assert.Equal(2.5f, Camera.main.orthographicSize);
		At("CameraZoomerOut", 70);
		Assert.Equal(5f, Camera.main.orthographicSize);
		At("CameraHalterX", 60);
		At("Torch1", 60);
		// With haltX on, the camera stays at x 20 even though the player has moved on to Torch1;
		// the release lets it reach x 24.
		Assert.Equal((true, 20f), (G.CameraController.cameraStateData.haltX, R(Cam.position.x)));
		At("CameraHalterRelease", 60);
		Assert.Equal((false, 24f), (G.CameraController.cameraStateData.haltX, R(Cam.position.x)));
	}

	[Theory]
	[InlineData(true, -1f)]
	[InlineData(false, 3f)]
	public void YHalterPinsCameraToItsBoxEdge(bool bottom, float y)
	{
		Play();
		GameObject g = new GameObject("HalterY") { tag = "CameraHalter" };
		g.transform.position = new Vector3(5, 1, 0);
		BoxCollider2D box = g.AddComponent<BoxCollider2D>();
		// The box is centred at y 1 and is 4 tall, so its edges are at y -1 and y 3: pinning to
		// the bottom gives -1, and pinning to the top gives 3.
		box.size = new Vector2(0.5f, 4);
		box.isTrigger = true;
		CameraHalterData h = g.AddComponent<CameraHalterData>();
		h.HalterType = HalterAxis.Y;
		h.haltY = true;
		h.pinCameraToBottom = bottom;
		At("HalterY", 120);
		Assert.Equal((true, y), (G.CameraController.cameraStateData.haltY, R(Cam.position.y)));
	}

	[Fact]
	public void CameraShakesOnDeathAndSwitchesPerspectiveAndFilter()
	{
		Boot("Level2", false, "60");
		// Camera and player start at the same x, which is 0 in Level2, so any camera x beyond 0.05
		// in the five frames after PlayerDies is the shake.
		Assert.Equal(P.position.x, Cam.position.x);
		G.PlayerController.PlayerDies();
		Assert.Contains(Enumerable.Range(0, 5).Select(i => { Type("1"); return Cam.position.x; }), x => Mathf.Abs(x) > 0.05f);
		G.CameraController.SwitchToPerspective();
		// The stub's Canvas starts with planeDistance 100, so a value of 1 shows that the
		// perspective switch also moved the UI canvas.
		Assert.Equal((false, 1f), (Camera.main.orthographic, G.UIManager.canvas.planeDistance));
		G.CameraController.ActivateOldTVFilter();
		Assert.True(C<OLDTVScreen>("Main Camera").enabled && C<OLDTVTube>("Main Camera").enabled);
		G.CameraController.DeactivateOldTVFilter();
		Assert.False(C<OLDTVScreen>("Main Camera").enabled || C<OLDTVTube>("Main Camera").enabled);
	}

	// ---- checkpoints ----

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void CrossingTheSetProgressOffersTheGame(bool unlocked)
	{
		Play();
		GameSettings.IsGameUnlocked = unlocked;
		At("Checkpoint1");
		At("Checkpoint2");
		Assert.False(On("BuyGameOfferPopup"));
		// Only Checkpoint3 brings the offer, and only to a locked game, where the offer also
		// pauses play until BuyGameCloseButton closes it.
		At("Checkpoint3");
		Assert.Equal((3, !unlocked, !unlocked), (G.LastCheckpoint, On("BuyGameOfferPopup"), G.paused));
		if (unlocked) return;
		Type("click BuyGameCloseButton");
		Assert.False(On("BuyGameOfferPopup") || G.paused);
	}

	// ---- culling and fireballs ----

	[Fact]
	public void CullingSwitchesHazardsWithTheCamera()
	{
		Play();
		Assert.False(C<SineBehaviour>("SineSaw1").enabled || C<SineBehaviour>("SineSawFree").enabled);
		// Each move waits 60 to 90 frames so the camera has arrived and the culling groups have
		// switched: near DVD3 only SineSaw1 runs, near TimedDoor SineSawFree runs too, and back at
		// DVD1 neither does.
		At("DVD3", 60);
		Assert.True(C<SineBehaviour>("SineSaw1").enabled);
		Assert.False(C<SineBehaviour>("SineSawFree").enabled);
		At("TimedDoor", 60);
		Assert.True(C<SineBehaviour>("SineSawFree").enabled);
		At("DVD1", 90);
		Assert.False(C<SineBehaviour>("SineSaw1").enabled || C<SineBehaviour>("SineSawFree").enabled);
		// The editor's validation: a box group takes the sines in its box; a sine group stays manual.
		CatCullingGroup box = C<CatCullingGroup>("CatCullingGroup");
		box.CullingType = ECullingGroupObjectArea.Box;
		box.ObjectsArea = new Vector3(4, 4, 1);
		// A 4 by 4 box around the group gathers only SineSaw1.
		Validate(box);
		Assert.Equal(new[] { "SineSaw1" }, box.Cullables.Select(c => c.name));
		CatCullingGroup sine = C<SineCullingGroup>("SineCullingGroup");
		sine.CullingType = ECullingGroupObjectArea.Box;
		// A sine group refuses Box: validation sets it back to Manual, keeps its one cullable and
		// logs why.
		Validate(sine);
		Assert.Equal((ECullingGroupObjectArea.Manual, 1), (sine.CullingType, sine.Cullables.Count));
		Assert.True(Logged("only accept manual"));
	}

	/// <summary>
	/// OnValidate is a non-public instance method, so reflection finds it on CatCullingGroup and
	/// invokes it with no arguments.
	/// </summary>
	static void Validate(CatCullingGroup g) => typeof(CatCullingGroup).GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(g, null);

	[Fact]
	public void FireballChasesWhenWokenAndGoesWhenStopped()
	{
		Play();
		Assert.False(On("AutoFireball"));
		At("FireTileActivator");
		Transform ball = GameObject.Find("AutoFireball").transform;
		At("AutoFireballWaker", 11);
		Assert.InRange(ball.position.x, 99f, 102f);
		// Stopped beyond 6 units of the player: it stays, then goes after 10 s.
		At("AutoFireballStopper");
		float x = ball.position.x;
		Type("60");
		Assert.Equal(x, ball.position.x);
		// 600 frames of 1/60 s each make the 10 s, so the ball is gone by then.
		Type("600");
		Assert.False(On("AutoFireball"));
	}

	// ---- debug tools ----

	[Fact]
	public void CustomDebugToggleTellsListenersAndPrintsCount()
	{
		Play();
		bool told = false;
		// OnCustomDebugToggled is static and outlives this test's engine, so the listener is
		// removed right after the toggle, once told has been set.
		GameCustomDebug.OnCustomDebugToggled += on => told = on;
		GameCustomDebug.CustomDebugEnabled = true;
		GameCustomDebug.OnCustomDebugToggled = null;
		Assert.True(told && Logged("CustomDebugToggled:True"));
		// An Animator next to a SineBehaviour is expected to count as cullable, which Torch1's is
		// not.
		new GameObject("AnimatedSaw", typeof(Animator), typeof(SineBehaviour));
		GameCustomDebug.PrintAllNotCullableAnimators();
		Assert.True(Logged("Not cullable animator:Torch1"));
		Assert.False(Logged("Not cullable animator:AnimatedSaw"));
		int colliders = Count("Active colliders: "), physics = Count("physics implementations: ");
		new GameObject("Probe", typeof(BoxCollider2D), typeof(ProbeCollider2D));
		Assert.Equal((colliders + 1, physics + 1), (Count("Active colliders: "), Count("physics implementations: ")));
	}

	// Runs both counting prints and reads the count the one named logs.
	static int Count(string what)
	{
		// Clearing the log first lets Single find the one line of this run; Split takes the number
		// after the label, so "Active colliders: 12" gives 12.
		Engine.LogLines.Clear();
		GameCustomDebug.PrintAllColliders();
		GameCustomDebug.PrintAllComponentsWithPhysicsImplementations();
		return int.Parse(Engine.LogLines.Single(l => l.Contains(what)).Split(what)[1]);
	}

	/// <summary>
	/// Its empty OnTriggerEnter2D is the physics message that the second count is expected to find.
	/// </summary>
	public class ProbeCollider2D : MonoBehaviour
	{
		public void OnTriggerEnter2D(Collider2D c) { }
	}

	[Theory]
	[InlineData(Mode.Trigger2DEnter, true, false)]
	[InlineData(Mode.Trigger2DExit, false, true)]
	public void EventDebuggerBreaksOnlyOnItsModes(Mode mode, bool onEnter, bool onExit)
	{
		Play();
		// New objects start at the origin, so At("Debugger") puts the player inside this trigger
		// and At("DVD2") takes him out of it.
		GameObject g = new GameObject("Debugger", typeof(BoxCollider2D));
		g.GetComponent<BoxCollider2D>().isTrigger = true;
		MonobehaviourEventDebugger d = g.AddComponent<MonobehaviourEventDebugger>();
		d.DebugMode = mode;
		d.PauseBreak = true;
		At("Debugger");
		// The break lines logged on entering; the exit check compares the later total against this
		// number.
		int enter = Engine.LogLines.Count(l => l.Contains("Debug.Break"));
		At("DVD2");
		Assert.Equal((onEnter, onExit), (enter > 0, Engine.LogLines.Count(l => l.Contains("Debug.Break")) > enter));
	}

	[Fact]
	public void DebugComponentsDoTheirWork()
	{
		Boot("Debug", false, "20");
		TestStutter stutter = C<TestStutter>("StutterBody");
		Assert.Equal((false, 0), (stutter.enabled, QualitySettings.vSyncCount));
		Type("250");
		Assert.True(stutter.enabled && stutter.transform.position.x > 0);
		// Holding N for one frame switches the move type to Normal, and V in the next line turns
		// vsync on.
		Type("1 N", "60");
		Assert.Equal(TestStutter.MoveType.Normal, stutter._moveType);
		Type("1 V");
		Assert.Equal(1, QualitySettings.vSyncCount);
		Type("click RecordProfilerButton", "1");
		Assert.Equal((Path.Combine(DataPath, "profilerLog0"), true), (Path.GetFullPath(Profiler.logFile), Profiler.enabled));
		Type("300");
		// After 300 more frames, logging has moved on to the next numbered file in the data
		// folder.
		Assert.EndsWith("profilerLog1", Profiler.logFile);
		Assert.False(On("PauseOptionsScreen"));
		Type("click TestOptionsButton");
		Assert.True(On("PauseOptionsScreen"));
	}

	// ---- small components ----

	[Fact]
	public void MenuShowsTheVersion()
	{
		Boot(null, false, "2");
		Assert.Equal("v" + Application.version, C<Text>("ProjectVersion").text);
	}

	[Fact]
	public void SmallComponentsDoTheirPart()
	{
		Play();
		GameObject wide = new GameObject("Wide", typeof(CanvasScaler));
		Camera cam = new GameObject("WideCamera").AddComponent<Camera>();
		cam.aspect = 2.4f;
		// A camera aspect of 2.4 makes UIScaler set this scaler's reference resolution to 2050 by
		// 900, while the GameCanvas scaler keeps a different value.
		wide.AddComponent<UIScaler>().camera = cam;
		Type("30");
		Assert.Equal(new Vector2(2050, 900), wide.GetComponent<CanvasScaler>().referenceResolution);
		Assert.NotEqual(new Vector2(2050, 900), C<CanvasScaler>("GameCanvas").referenceResolution);
		Assert.Null(C<SpriteRenderer>("InvisibleDeadStep"));
		Assert.True(On("SpawnBurst"));
		Type("40");
		Assert.False(On("SpawnBurst"));
		// The sound pool hands out its free items, then grows with a warning.
		PoolSystem pool = PoolDictionary.GetInstance((int)PoolMap.Sound);
		int size = pool.GetList.Count;
		// ToList copies the inactive items first, so taking them cannot change the list being
		// enumerated; each free item is handed out once.
		foreach (GameObject free in pool.GetList.Where(o => !o.activeSelf).ToList()) pool.GetObject(null);
		Assert.False(Logged("Pool limit reached"));
		// One call beyond the free items logs the limit and grows the pool by one.
		pool.GetObject(null);
		Assert.Equal((true, size + 1), (Logged("Pool limit reached"), pool.GetList.Count));
	}
}
