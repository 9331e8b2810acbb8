// Play in a level: moving, power-ups, jumps, pickups, death, doors and zombies, and the rules under them.
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	/// <summary>
	/// These are expression-bodied, so each access reads the singletons anew rather than caching
	/// them, and a test that boots again sees the instances current at that moment.
	/// </summary>
	static GameManager G => Singleton<GameManager>.instance;
	static PlayerController P => G.PlayerController;
	static Vector3 Pos => P.transform.position;
	static GameObject O(string name) => GameObject.Find(name);
	static ZombieBehaviour Zombie => Find<ZombieBehaviour>("Zombie1");
	static SaveData Save => Singleton<ApplicationManager>.instance.SaveData;
	/// <summary>
	/// Assigns the whole flag set, so None removes every power-up, and several must be combined
	/// with | as the tests below do.
	/// </summary>
	static void Pups(PowerUpLevels l) => P.PupLevel = l;

	// Level2 started straight, once it has unpaused.
	void Play(params string[] input) => Boot("Level2", false, new[] { "20" }.Concat(input).ToArray());

	// Puts the player there (on the ground by default) and runs a frame for the triggers.
	void At(float x, float y = 0.5f)
	{
		// z stays 0 so the player remains in the level plane, and the single frame afterwards lets
		// any trigger at the new spot fire before the test asserts.
		P.transform.position = new Vector3(x, y, 0);
		Type("1");
	}

	/// <summary>
	/// One frame of right, one idle frame, then 15 frames of right. The one-frame gap is within the
	/// double-tap buffer, while the 16-frame gap in TapsFurtherApartThanTheBufferDoNotDash is not.
	/// </summary>
	void Dash() => Type("1 RightArrow", "1", "15 RightArrow");

	static void Near(float x, float y)
	{
		// Both values are rounded to two decimals, so 47.354 and 47.35 compare equal.
		Assert.Equal(x, Pos.x, 2);
		Assert.Equal(y, Pos.y, 2);
	}

	[Fact]
	public void WalksTurnsFallsAndStopsAtWalls()
	{
		Play("30 LeftArrow");
		Near(-1.7f, 0.5f);
		// Facing is read from the sign of localScale.x, which is -1 after walking left and 1 after
		// walking right.
		Assert.Equal(-1f, P.transform.localScale.x);
		At(32.5f, 3);
		Type("60 RightArrow");
		Near(33.5f, 0.5f);
		Assert.Equal(1f, P.transform.localScale.x);
	}

	[Fact]
	public void BalletSuitShowsItsHintThenDoubleTapDashes()
	{
		Play();
		At(50);
		Type("30 RightArrow");
		Assert.True(P.GotBalletsuit);
		Assert.NotNull(O("PupHintBalletSuit"));
		// Despite 30 frames of right input, x stays near 50.5 to one decimal, so walking is held
		// while the hint is up.
		Assert.Equal(50.5f, Pos.x, 1);
		// 180 idle frames let the hint close before the dash.
		Type("180");
		Assert.Null(O("PupHintBalletSuit"));
		Dash();
		Assert.True(Pos.x > 53);
	}

	[Fact]
	public void JumperAndWokenBubbleCarryThePlayerOverLethalBlocks()
	{
		Play();
		At(110);
		Type("220 RightArrow", "app pause");
		Assert.True(Pos.x > 121.5f);
		Assert.Equal(0, G.deathCounter);
		Assert.True(Find<JumpBehaviour>("JumpBubble").active);
		// "jump2" must be in the Level2 save entry, so the woken bubble is recorded there, not
		// only in the scene.
		Assert.Contains("jump2", Save.perLevelSaveDataDictionary["Level2"].savedObjs);
	}

	[Fact]
	public void DvdsAndTorchesAreCountedSavedAndUnlockAchievements()
	{
		Play();
		// Signed in first so progress is reported at once; QueuedAchievementsGoOutOnceSignedIn
		// covers the unsigned case.
		Social.localUser.Authenticate(_ => { });
		// Each counter is one short: collecting DVD1 makes 10, lighting Torch1 makes 40 and a 16th
		// note completes the set, which is why exactly Collect10 and CollectOcd are reported.
		G.DvdsCollected = 9;
		G.NotesShown = 16;
		G.TorchesLitCount = 39;
		Type("60 RightArrow");
		At(22);
		At(9);
		Assert.Null(O("DVD1"));
		Assert.True(Find<TorchBehaviour>("Torch1").lit);
		Assert.Equal(10, Save.collectibleCount);
		Assert.Equal(40, Save.torchesLit);
		Assert.Equal(new[] { "Collect10", "CollectOcd" }, Social.ReportedProgress.Select(p => p.Key));
	}

	[Fact]
	public void NoteCountsOnceIsSavedAndCompletesTheTorchesAndNotes()
	{
		Play();
		Social.localUser.Authenticate(_ => { });
		// With the torches already at 40 and notes at 15, the one new note is the only step left,
		// so CollectOcd is the single report.
		G.TorchesLitCount = 40;
		G.NotesShown = 15;
		At(19);
		Assert.NotNull(O("Note1Text"));
		// Leaving and returning to 19 must not count the note again; NotesShown ends at 16, not
		// 17.
		At(17);
		At(19);
		At(9);
		Assert.Equal((16, 16), (G.NotesShown, Save.notesShown));
		Assert.Equal("CollectOcd", Social.ReportedProgress.Single().Key);
		// Boots again through the continue button; the note stays read and touching it again
		// leaves the count at 16.
		Boot(null, false, "60", "click ContinueButton", "120");
		At(19);
		Assert.True(Find<NoteBehaviour>("Note1").read);
		Assert.Equal(16, G.NotesShown);
	}

	[Fact]
	public void DeathFlashesCountsAndRespawnsAtTheQuickRespawnerWithItsCamera()
	{
		Play("150 RightArrow");
		At(20);
		// The camera halts horizontally at x 20, and the respawn below must clear that flag.
		Assert.True(G.CameraController.cameraStateData.haltX);
		At(113.1f);
		// Touching Lethal1 at 113.1 sets the flash shader value to 1 on the same frame as the
		// death.
		Assert.Equal(1f, P.GetComponent<SpriteRenderer>().material.GetFloat("_FlashAmount"));
		Assert.Equal(1, G.deathCounter);
		Type("18");
		// Eighteen frames later the player is at the quick respawner near (9, 0.52).
		Near(9, 0.52f);
		Assert.Equal(4, G.CurrentLives);
		Assert.False(G.CameraController.cameraStateData.haltX);
		Type("28 RightArrow");
		// Right input for 28 frames after respawning leaves x at 9, while 5 more frames move him,
		// so input is held for a while after a respawn.
		Assert.Equal(9f, Pos.x, 2);
		Type("5 RightArrow");
		Assert.True(Pos.x > 9.1f);
	}

	[Fact]
	public void DoorsOpenOnTouchAndFromSwitchesAndTheTimedOneShutsAndPushes()
	{
		Play();
		At(27);
		Type("300 RightArrow");
		Assert.Null(O("DoorUnlocked"));
		Assert.Equal(5f, O("LockedDoor1").transform.position.y, 2);
		// 300 frames of walking from 27 end at 41, with DoorUnlocked gone and LockedDoor1 at
		// height 5.
		Assert.Equal(41f, Pos.x, 2);
		// The sequential switches are met out of order on the way there; walking back over them opens the door.
		Type("80 LeftArrow", "192 RightArrow");
		Assert.Equal(5f, O("SeqDoor").transform.position.y, 2);
		Assert.Equal(5f, O("TimedDoor").transform.position.y, 2);
		// Both the sequential door and the timed door are now at height 5, and the player has
		// reached 47.35.
		Assert.Equal(47.35f, Pos.x, 2);
		Type("180");
		// After 180 idle frames the timed door comes back down to 1.5, its switch locks and the
		// player is shifted from 47.35 to 47.51.
		Assert.Equal(1.5f, O("TimedDoor").transform.position.y, 2);
		Assert.True(Find<DoorSwitch>("TimedSwitch").locked);
		Assert.Equal(47.51f, Pos.x, 2);
	}

	[Fact]
	public void ZombiesWakeNearThePlayerKillAndGoBackOnRespawn()
	{
		Play();
		At(88, 3);
		// Standing at (88, 3) wakes the zombie.
		Assert.True(Zombie.awake);
		Type("210");
		Assert.Equal(1, G.deathCounter);
		Assert.False(Zombie.awake);
		// Within 210 frames it kills the player, and the respawn puts it to sleep back at x 92.5.
		Assert.Equal(92.5f, Zombie.transform.position.x, 2);
	}

	[Fact]
	public void QueuedAchievementsGoOutOnceSignedIn()
	{
		Play();
		At(51);
		Assert.True(P.GotBalletsuit);
		Type("10");
		// Signed out, the Dash achievement is held back rather than reported.
		Assert.Empty(Social.ReportedProgress);
		Social.localUser.Authenticate(_ => { });
		Type("3");
		// Three frames after sign-in the queued entry goes out, and only once.
		Assert.Equal("Dash", Social.ReportedProgress.Single().Key);
	}

	// ---- rules ----

	[Fact]
	public void ThumbControlOffLeavesAction2Unbound()
	{
		Play("device attach");
		// Set after boot; 30 frames of Action2 input then leave the player at x 0.
		GameSettings.ThumbControl = false;
		InputManager.ActiveDevice.SetValue(InputControlType.Action2, 1);
		Type("30");
		Assert.Equal(0, Pos.x, 2);
	}

	[Fact]
	public void TapsFurtherApartThanTheBufferDoNotDash()
	{
		Play();
		Pups(PowerUpLevels.BalletSuit);
		Type("1 RightArrow", "16", "15 RightArrow");
		Assert.True(Pos.x < 1);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void DashingWithGauntletsBreaksTiles(bool gauntlets)
	{
		Play();
		// Either way the suit is present, so both cases dash and only the gauntlets differ.
		Pups(gauntlets ? PowerUpLevels.BalletSuit | PowerUpLevels.InvisibleGauntlets : PowerUpLevels.BalletSuit);
		At(58);
		Dash();
		Assert.Equal(gauntlets, O("BreakableTile") == null);
		// Without gauntlets the dash stops against the tile at 59.25.
		if (gauntlets) Assert.True(Find<ParticleSystem>("BreakParticles").isPlaying);
		else Assert.Equal(59.25f, Pos.x, 2);
	}

	[Fact]
	public void JetpackWarmsUpFliesPaysForReuseOverheatsAndRefuelsOnGround()
	{
		Play();
		Pups(PowerUpLevels.JetPack);
		At(66);
		// Holding both arrows is the flight input in these tests.
		Type("30 LeftArrow RightArrow");
		Assert.True(Pos.y > 1.1f);
		Assert.NotNull(O("JetpackBar"));
		Type("1");
		float fuel = P.jetpackTimer;
		Type("1 LeftArrow RightArrow");
		// Resuming after a one-frame release takes exactly 0.025 off the timer within that one
		// frame.
		Assert.Equal(fuel - 0.025f, P.jetpackTimer, 4);
		Type("55 LeftArrow RightArrow");
		Assert.True(P.jetpackTimer <= 0);
		float y = Pos.y;
		Type("20 LeftArrow RightArrow");
		// With the timer spent, the same input no longer holds him up, so he falls.
		Assert.True(Pos.y < y);
		Type("60");
		Assert.Equal(0.5f, Pos.y, 2);
		// Landing refills the timer to jetpackDuration and removes the bar.
		Assert.Equal(P.jetpackDuration, P.jetpackTimer);
		Assert.Null(O("JetpackBar"));
	}

	[Theory]
	[InlineData("Spike1", 74, 2, false, true)]
	[InlineData("Spike1", 74, 2, true, false)]
	[InlineData("Lethal1", 113.1f, 0.5f, true, true)]
	[InlineData("InvisibleDeadStep", 76, 2, false, true)]
	[InlineData("InvisibleDeadStep", 76, 2, true, false)]
	public void HazardsKillUnlessArmorSparesThem(string hazard, float x, float y, bool armor, bool dies)
	{
		Play();
		Pups(armor ? PowerUpLevels.ArmoredSuit : PowerUpLevels.None);
		Assert.NotNull(O(hazard));
		At(x, y);
		// Armor spares the spike and the invisible step, but not Lethal1.
		Assert.Equal(dies ? 1 : 0, G.deathCounter);
	}

	[Fact]
	public void KillPlaneRespawnsWithoutADeath()
	{
		Play("60");
		At(125.65f);
		Type("60");
		Assert.Equal(0, G.deathCounter);
		Assert.Equal(4, G.CurrentLives);
		// The kill plane at 125.65 returns the player to x 0 with no death counted and lives still
		// 4.
		Assert.Equal(0f, Pos.x, 2);
	}

	[Fact]
	public void TwentiethDvdGivesTheEndlessJetpackWhoseHintShowsOnce()
	{
		Play();
		G.DvdsCollected = 19;
		Type("60 RightArrow", "60");
		// Collecting the twentieth DVD grants the endless jetpack.
		Assert.True(P.GotEndlessJetpack);
		Assert.NotNull(O("PupHintEndlessJetpack"));
		Type("180");
		At(78, 2);
		Assert.Null(O("PupEndlessJetpack"));
		// The pickup at (78, 2) is gone, and passing there does not show the hint again.
		Assert.False(G.UIManager.IsShowingPUPHint);
	}

	[Fact]
	public void DashRefuelsTheEndlessJetpackInTheAir()
	{
		Play();
		Pups(PowerUpLevels.BalletSuit | PowerUpLevels.JetPack | PowerUpLevels.EndlessJetpack);
		At(62);
		Type("40 LeftArrow RightArrow", "1", "1 RightArrow", "1", "1 RightArrow");
		Assert.True(Pos.y > 1);
		// Dashing while airborne restores the timer to jetpackDuration.
		Assert.Equal(P.jetpackDuration, P.jetpackTimer);
	}

	[Fact]
	public void TractorRayLiftsAtItsSpeed()
	{
		Play();
		At(83.25f);
		Type("60");
		// Sixty frames in the ray at 83.25 lift the player to about y 1.
		Assert.Equal(1f, Pos.y, 1);
	}

	[Fact]
	public void HackFixPositionClampsBigOffsets()
	{
		Play();
		P.HackFixPosition(new Vector2(0.5f, -0.1f));
		// Starting at (0, 0.5), the 0.5 x offset is cut to 0.35, while the -0.1 in y applies in
		// full.
		Near(0.35f, 0.4f);
		Assert.True(Logged("HackFixPostion received a big offeset"));
	}

	[Theory, InlineData(true), InlineData(false)]
	public void DashingPunchKillsOnlyAZombieComingTheOtherWay(bool awake)
	{
		Play();
		Pups(PowerUpLevels.BalletSuit | PowerUpLevels.InvisibleGauntlets);
		ZombieBehaviour z = Zombie;
		At(awake ? 88 : 90, 3);
		Type("60");
		Dash();
		Type("30");
		// From 88 the zombie is awake and the dash punch removes it; from 90 the player dies
		// instead.
		Assert.Equal(awake, !z.gameObject.activeSelf);
		Assert.Equal(awake ? 0 : 1, G.deathCounter);
	}

	[Fact]
	public void WiperRemovesAwakeZombies()
	{
		Play();
		At(88, 3);
		ZombieBehaviour z = Zombie;
		At(94.2f, 3);
		Type("1");
		// Unity's == reports a destroyed object as null, so this checks that the wiper destroyed
		// the zombie.
		Assert.True(z == null);
	}

	[Fact]
	public void OnlyTheNextCheckpointAdvances()
	{
		Play();
		At(97);
		// Touching 97 first leaves the checkpoint at 0.
		Assert.Equal(0, G.LastCheckpoint);
		At(11);
		At(128);
		Assert.Equal(1, G.LastCheckpoint);
		At(97);
		// Only after 11 and 128 have moved it to 1 does 97 advance it to 2.
		Assert.Equal(2, G.LastCheckpoint);
	}
}
