/*
 * Drives the player character: it reads left and right input, turns it into walking, double-tap
 * dashes and a two-button jetpack, adds gravity and passes the motion to the
 * CharacterController2D, then mirrors the result into an animator state. Collision and trigger
 * callbacks from the controller and from the child hitbox branch on tags to handle jump pads,
 * camera zones, doors, pickups, saves, respawn points, level warps and deaths. A death locks input
 * and flashes the sprite in a coroutine, which then calls Respawn. Respawn restores the player at
 * the position stored by the last respawn trigger and re-enables movement after a timer. Power-ups
 * are bit flags in _pupLevel; each pickup swaps the animator controller and decides which
 * abilities the input code allows. Start must run before the update loop because it fetches the
 * components and subscribes the callbacks, while OnEnable caches the manager singletons that most
 * paths use.
 */
using System;
using UnityEngine;

using Prime31;
using System.Collections.Generic;

using DG.Tweening;
using Necro;
using InControl;
using MovementEffects;
using Cat.LogSystem;
using Cat.GameManagement;

#pragma warning disable 219

/// <summary>
/// Expects a BoxCollider2D, Animator, CharacterController2D and SpriteRenderer on the same object
/// and a PlayerHitbox on its first child, all fetched in Awake and Start.
/// </summary>
public class PlayerController : MonoBehaviour
{

	// HACK to debug code and fix things that now is impossible to do with unity objects being destroyed after level load.
	// <summary>
	// Fix player sprite offset generated in new game play changes.
	// </summary>
	public float HackWorldPlayerHeight;
	/// <summary>
	/// These sizes are filled in OnEnable from the BoxCollider2D bounds, so they are in world units
	/// and include the object's scale at that moment.
	/// </summary>
	public float HackWorldPlayerHalfHeight;
	public float HackWorldPlayerWidth;
	public float HackWorldPlayerHalfWidth;



	// input

	private static readonly CatLog<PlayerController> Log = new CatLog<PlayerController>();

	private PlayerControllerActions _characterInput;
	/// <summary>
	/// Created on first access, so the bindings added in UpdatePlayerInputSetup and the reads in
	/// InternalUpdate share one actions object.
	/// </summary>
	public PlayerControllerActions CharacterInput
	{
		get
		{
			if (_characterInput == null)
			{
				_characterInput = new PlayerControllerActions();
			}
			return _characterInput;
		}
	}
	/// <summary>
	/// Clears both actions first, so calling it again after a settings change replaces the bindings
	/// instead of stacking duplicates; each side gets two keys, a bumper and a trigger.
	/// </summary>
	public void UpdatePlayerInputSetup()
	{
		CharacterInput.Left.ClearBindings();
		CharacterInput.Right.ClearBindings();

		// Add keyboard and buttons.
		CharacterInput.Left.AddDefaultBinding(Key.LeftArrow);
		CharacterInput.Left.AddDefaultBinding(Key.A);
		CharacterInput.Left.AddDefaultBinding(InputControlType.LeftBumper);
		CharacterInput.Left.AddDefaultBinding(InputControlType.LeftTrigger);

		CharacterInput.Right.AddDefaultBinding(Key.RightArrow);
		CharacterInput.Right.AddDefaultBinding(Key.D);
		CharacterInput.Right.AddDefaultBinding(InputControlType.RightBumper);
		CharacterInput.Right.AddDefaultBinding(InputControlType.RightTrigger);


		// Add controls with action buttons for thumbsticks setting.
		if (GameSettings.ThumbControl)
		{
			// With ThumbControl on, each side gains one more button: DPadLeft for left and Action2
			// for right.
			CharacterInput.Left.AddDefaultBinding(InputControlType.DPadLeft);
			CharacterInput.Right.AddDefaultBinding(InputControlType.Action2);
		}

	}


	// /////////////////////////////////////////////////////////////////////////
	// Player variables
	//
	// Movement settings
	public float currRunSpeed;
	[Header("Movement settings")]
	public float gravity = -25f;
	/// <summary>
	/// Used as currRunSpeed whenever not dashing; CalcMoveVelocity multiplies it by
	/// normalizedHorizontalSpeed, so holding right gives an x velocity of 1 × 3.4 = 3.4.
	/// </summary>
	public float groundRunSpeed = 3.4f;
	public float airRunSpeed = 3.5f;
	public float groundDamping = 20f; // how fast do we change direction? higher means faster
	public float inAirDamping = 5f;

	/// <summary>
	/// Jump writes this straight into the y velocity for a normal pad, and jumpDestroyHeight for a
	/// JumpDestroy pad.
	/// </summary>
	public float jumpHeight = 3f;
	public float jumpDestroyHeight;
	/// <summary>
	/// CalcMoveVelocity applies these bounds after gravity every step, so a jump velocity above 8
	/// is cut to 8 on the next step and falls never exceed 8 units per second.
	/// </summary>
	public float yVelocityMax = 8f;
	public float yVelocityMin = -8f;
	/// <summary>
	/// DoDash sets currRunSpeed and the x velocity to dashXspeed and the y velocity to dashYSpeed;
	/// AfterDash is invoked dashTWindow seconds later to end the dash.
	/// </summary>
	public float dashXspeed = 20f;
	public float dashYSpeed = 3f;
	public float dashTWindow = 0.25f;
	/// <summary>
	/// Jump ignores calls within 0.05 s of this time, so overlapping pad triggers give a single
	/// bounce.
	/// </summary>
	private float _lastJumpTime = 0f;

	/// <summary>
	/// Seconds the jetpack stays in WarmingUp, draining fuel, before thrust starts.
	/// </summary>
	public float jetpackWarmupTime = 0.05f;
	/// <summary>
	/// Longest gap allowed between two presses in the same direction for them to count as a dash;
	/// CheckDashTimer clears the buffer once the gap is exceeded.
	/// </summary>
	[SerializeField] private float dashBufferTimeLimit = 0.25f;
	/// <summary>
	/// Full fuel in seconds; jetpackTimer counts down from it, and ResetJetpack refills it.
	/// </summary>
	public float jetpackDuration = 1.4f;

	[HideInInspector]
	public float normalizedHorizontalSpeed = 0f;

	// Properties

	public PowerUpLevels PupLevel
	{
		get
		{
			return _pupLevel;
		}
		// SetPupLevel only adds bits and swaps animators, so the assignment after it is what makes
		// _pupLevel exactly equal to value, clearing any flag not in it.
		set
		{
			SetPupLevel(value, false);
			_pupLevel = value;
		}
	}
	/// <summary>
	/// Each ability test masks _pupLevel with one PowerUpLevels bit, so several abilities can be
	/// held at once.
	/// </summary>
	public bool GotBalletsuit { get { return (_pupLevel & PowerUpLevels.BalletSuit) != 0; } }
	public bool GotGauntlets { get { return ((int)_pupLevel & (int)PowerUpLevels.InvisibleGauntlets) != 0; } }
	public bool GotArmor { get { return ((int)_pupLevel & (int)PowerUpLevels.ArmoredSuit) != 0; } }
	public bool GotJetpack { get { return ((int)_pupLevel & (int)PowerUpLevels.JetPack) != 0; } }
	public bool GotEndlessJetpack { get { return ((int)_pupLevel & (int)PowerUpLevels.EndlessJetpack) != 0; } }

	/// <summary>
	/// These look up an animator parameter by name on every access.
	/// </summary>
	private bool HasAnimParamJetpacking { get { return AnimatorExtensions.ContainsParam(_animator, "Jetpacking"); } }
	private bool HasAnimParamDash { get { return AnimatorExtensions.ContainsParam(_animator, "Dash"); } }

	[HideInInspector]
	public float jetpackTimer { get; private set; }
	protected CharacterController2D _controller;
	protected Animator _animator;
	protected RaycastHit2D _lastControllerColliderHit;
	[HideInInspector]
	public Vector3 _velocity;
	public BoxCollider2D BoxCollider { get; protected set; }


	// power up settings
	[Header("Pup settings")]
	private PowerUpLevels _pupLevel;

	/// <summary>
	/// Direction of a first tap that is waiting for its second tap; NONE means no dash is pending.
	/// </summary>
	private MOVE_DIR dashBuffer = MOVE_DIR.NONE;	// used for detecting the dash
	/// <summary>
	/// Direction of the current dash; HandleInput uses it to drop back to groundRunSpeed when the
	/// opposite side is tapped mid-dash.
	/// </summary>
	private MOVE_DIR lastDashDir = MOVE_DIR.NONE;
	/// <summary>
	/// Seconds since the buffered tap, advanced by CheckDashTimer only while dashBuffer is set.
	/// </summary>
	private float _dashTimer = 0f;
	private bool _wasRightBtnDown;
	private bool _wasLeftBtnDown;

	/// <summary>
	/// _canDash is cleared by each dash and restored by landing, jumps, jetpack thrust or leaving a
	/// tractor ray.
	/// </summary>
	private bool _canDash = false;
	private bool _isDashing = false;
	/// <summary>
	/// Stops a second breakable tile being smashed within 0.2 s and makes CalcMoveVelocity cancel
	/// upward velocity; it is cleared by its timer, by landing and by AfterDash.
	/// </summary>
	private bool _justBrokeTile = false;

	/// <summary>
	/// Fuel in seconds taken when the jetpack restarts without a full tank, which skips the
	/// warm-up.
	/// </summary>
	private const float JetpackReUsePunishment = 0.025f;
	private JetpackState _jetpackState = JetpackState.Off;

	protected SpriteRenderer _spriteRenderer;
	protected PlayerHitbox _playerHitbox;
	public Transform _transform;
	protected CameraController _cameraController;

	// [DEBUG] Debug variables
	[Header("Debug")]
	public bool DEBUG_FREEMOVE = false;
	public bool DEBUG_INVINCIBLE = false;

	// Control variables
	protected bool _canMove;
	/// <summary>
	/// Set on enter and on every stay contact, and cleared only by ExitTractorRay.
	/// </summary>
	protected bool _inTractorRay;
	public bool _inJumper;
	protected bool _onOneWayPlatform;
	protected bool _onMovingBlock;
	protected bool _exitingMovingBlock;

	/// <summary>
	/// Captured in Start; tractor rays set gravity to 0, and ExitTractorRay and Respawn restore it
	/// from here.
	/// </summary>
	protected float _initialGravity;
	protected float _currTractorRaySpeed;


	protected bool _isDead;
	/// <summary>
	/// While true, InternalUpdate skips HandleInput but still applies gravity and moves the
	/// controller.
	/// </summary>
	private bool inputLocked;
	public bool HACKjustUnlockedInput = false;
	/// <summary>
	/// Set by Jump and cleared once the y velocity stops rising; while set, the jetpack cannot
	/// start.
	/// </summary>
	private bool _waitJumpApex;
	/// <summary>
	/// Set on death so the respawn trigger at the respawn point does not overwrite the stored
	/// respawn data as the player reappears on it.
	/// </summary>
	private bool _ignoreFirstQuickRespawnerAfterDeath;
	/// <summary>
	/// When set, the next GroundPoundAudio call only clears the flag, so the first landing check
	/// makes no sound.
	/// </summary>
	private bool _ignoreFirstGroundPoundAudio;


	// delegate
	public delegate void OnPlayerDieAction();
	/// <summary>
	/// Static events, so listeners subscribe without a reference to the player instance.
	/// </summary>
	public static event OnPlayerDieAction OnPlayerDies;

	public delegate void OnPlayerRespawnAction();
	public static event OnPlayerRespawnAction OnPlayerRespawn;

	public delegate void GameOverListener(GameManager.GameMode gameMode);
	public event GameOverListener OnGameOver;

	public delegate void ImpossibleEnderAction();
	public event ImpossibleEnderAction OnImpossibleEnder;

	[Header("Animators")]
	public RuntimeAnimatorController BalletSuitAnimator;
	public RuntimeAnimatorController InvisibleGauntletAnimator;
	public RuntimeAnimatorController JetPackAnimator;
	public RuntimeAnimatorController ArmoredSuitAnimator;
	public RuntimeAnimatorController NakedAnimator;

	[Header("Custom materials")]
	public Material whiteFlash;

	// Audio variables
	[Header("Sound")]
	[SerializeField] private AudioClip breakerClip;
	[SerializeField] protected AudioClip tractorRayClip;
	[SerializeField] private AudioClip dashClip;
	[SerializeField] private AudioClip jumpDestroyClip;
	[SerializeField] private AudioClip jumpClip;
	[SerializeField] protected AudioClip deathClip;
	[SerializeField] protected AudioClip deathPunchClip;
	[SerializeField] private AudioClip respawnClip;
	[SerializeField] private AudioClip dvdCollectedClip;
	[SerializeField] private AudioClip necrowarpClip;
	[SerializeField] private AudioClip groundPoundingClip;
	[SerializeField] private AudioClip jetpackClip;
	[SerializeField] private AudioClip awakeFireballClip;
	[SerializeField] private AudioClip wakeUp;
	/// <summary>
	/// A null handle means the loop is not playing, which keeps the enter handler and the per-frame
	/// code from starting a second loop.
	/// </summary>
	protected EffectSoundSource tractorRaySource = null;
	private EffectSoundSource jetpackSource = null;
	/// <summary>
	/// Time of the last landing sound, used to space landing sounds at least 0.1 s apart.
	/// </summary>
	private float _lastGroundPoundSound = 0f;

	// Particles
	[Header("Particles")]
	[SerializeField] private ParticleSystem jetpackParticles;

	// ANIMATOR cache ===============
	private PlayerAnimationState _playerAnimationState;
	/// <summary>
	/// The previous frame's state, passed with the current one to UpdateAnimator each frame.
	/// </summary>
	private PlayerAnimationState _lastPlayerAnimationState;
	/// <summary>
	/// Kept so several InternalUpdate calls within one rendered frame can reuse one input reading.
	/// </summary>
	private NecroInputState _lastInputState;
	private NecroInputState _inputState;
	private MOVE_DIR lastDir;
	/// <summary>
	/// Timer that clears _inJumper 0.1 s after a bounce; Jump destroys the previous one before it
	/// creates a new one.
	/// </summary>
	Timer inJumperTimer;
	/// <summary>
	/// While true, OnCompleteRespawn does not wake nearby zombies.
	/// </summary>
	private bool _inDontAwakeZombieArea;
	// ==============================

	// ===============
	// Cached singles
	private GameManager _cachedGameManager;
	/// <summary>
	/// Filled in OnEnable and used by most handlers without a null check.
	/// </summary>
	private InteractionsManager _cachedInteractionsManager;
	private SoundManager _cachedSoundManager;
	// ===============

	// //////////////////////////////////////////////////////////////////////////

	protected virtual void OnControllerCollider(RaycastHit2D hit)
	{
		// Runs for each hit the CharacterController2D reports during a move; a DoorUnlocked door
		// opens on contact only while isClosed.
		if (hit.collider.CompareTag("DoorUnlocked")) {
			DoorBehaviour db = hit.collider.GetComponent<DoorBehaviour> ();
			if(db.isClosed)
				db.Open (true);
		}//Opening doors with just collision
		else if (hit.collider.CompareTag("SolidTileBreakable") && !_justBrokeTile && GotGauntlets && _isDashing)
		{
			// Breakable tiles only break during a dash with the gauntlets, and _justBrokeTile
			// keeps one dash from breaking more than one tile within 0.2 s.
			OnBreaker();
			// The first child holds the debris particle system; it is detached before the tile is
			// destroyed so it outlives the tile and finishes playing.
			Transform particle = hit.collider.transform.GetChild(0);
			particle.SetParent(null);
			particle.GetComponent<ParticleSystem>().Play();

			if (GameSettings.TouchVibration) Vibration.VibrateHeavy();

			// The tile's Uid is recorded before Destroy, while its C2Object component can still be
			// read.
			_cachedInteractionsManager.PseudoSaveSolidTile(hit.transform.GetComponent<C2Object>().Uid );

			Destroy(hit.collider.gameObject);
		}// solidtilebreakable

	} // onControllerCollider

	/// <summary>
	/// Ends the dash on impact: speed falls to the ground run speed, vertical velocity is zeroed,
	/// the dash-reset coroutine waits for ground to re-enable dashing, and input is unlocked.
	/// </summary>
	void OnBreaker()
	{
		_cachedSoundManager.PlayAndDestroy(breakerClip);
		currRunSpeed = groundRunSpeed;
		_velocity.y = 0;
		_velocity.x = groundRunSpeed;
		_isDashing = false;
		_justBrokeTile = true;

		Timer.Countdown(0.2f, () => { _justBrokeTile = false; });

		_cameraController.Camera.DOShakePosition(0.1f, 0.25f, 5, 90, true);
		Timing.RunCoroutine(TryResetDash(), "dash_reset_coroutine");
		UnlockInput();
	} // onbreaker

	/// <summary>
	/// Branches on the entered collider's tag through several separate if chains, so a later
	/// block's checks run even when an earlier block matched. The ITriggerable call at the end runs
	/// for every collider unless the quick-respawner branch returns early.
	/// </summary>
	protected virtual void OnTriggerEnterEvent(Collider2D col)
	{

		// ============ JUMPS ============
		if (col.CompareTag("Jump")) {
			JumpBehaviour jumpInstance = col.GetComponent<JumpBehaviour>();
			jumpInstance.DoJumpAnimation();
			// The pad's own position is passed so Jump can pull the player to the pad's height.
			Jump(false, col.transform.position);
			_inJumper = true;

		// ----------------
		} else if (col.CompareTag("JumpDestroy")) {
			JumpBehaviour jumpInstance = col.GetComponent<JumpBehaviour>();
			jumpInstance.DoJumpAnimation();
			Jump(true, col.transform.position);
			_inJumper = true;
		}

		// ============ CAMERA HALTER ============
		if (col.CompareTag("CameraHalter")) {
			CameraHalterData cameraHalterData = col.GetComponent<CameraHalterData>();
			_cameraController.HandleCameraHalter(ref cameraHalterData);

		// ----------------

		// ============ CAMERA PANNER ============
		} else if (col.CompareTag("CameraPanner")) {
			CameraPanner cameraPanner = col.GetComponent<CameraPanner>();
			_cameraController.EnterCameraPanner(cameraPanner.amount);

		// ----------------

		// ============ CAMERA ZOOMER ============
		} else if (col.CompareTag("CameraZoomer")) {
			CameraZoomer cameraZoomer = col.GetComponent<CameraZoomer>();
			_cameraController.HandleCameraZoomer(
				cameraZoomer.zoom, cameraZoomer.lerp);

		// ----------------

		// ============ INVISIBLE SWITCH & DEATH ============
		} else if (col.CompareTag("InvisibleDead") && !GotArmor) {
			// InvisibleDead kills only a player without the armor.
			PlayerDies();

		// ----------------
		// ============ DOOR WITH SWITCH AND LOCK AND KEY JOINED AREAS ============
		} else if (col.CompareTag("DoorSwitch")) {

			DoorSwitch ds = col.GetComponent<DoorSwitch>();
			if (ds.locked)

				//get the manager, open the door, get the new state of the door and finally write it.
				_cachedInteractionsManager.OpenLockedDoor(ds.doorId, ref ds);

		} else if (col.CompareTag("DoorSeqSwitch")) {

			DoorSeqSwitch dss = col.GetComponent<DoorSeqSwitch>();
			if (dss.locked)
				_cachedInteractionsManager.OpenSequentialDoor(dss.doorId, ref dss);
			
		}else if (col.CompareTag("DoorTimedSwitch")) {

			DoorTimedSwitch dts = col.GetComponent<DoorTimedSwitch>();
			// Timed doors are opened on every entry, with no locked check.
			_cachedInteractionsManager.OpenTimedDoor(dts.doorId, ref dts);

		}//Timed Door With Switch

		// ----------------
		// ============ ZOMBIE AWAKENER ============
		else if (col.CompareTag("ZombieAwakener")) {
			_cachedInteractionsManager.ActivateNearbyZombies(_transform.position, awakeFireballClip);

		// ----------------
		// ============ LEVEL PORTAL ============
		} else if (col.CompareTag("Portal")) {
			PortalScript portalScript = col.GetComponent<PortalScript>();

			// The dash is ended and movement state reset before the level changes, so neither
			// carries into the next level.
			AfterDash();

			OnLevelTransition();

			_cachedSoundManager.FadeOutMusicTheme(portalScript.nextTrack);

			portalScript.GotoDestLevel();
			// The destination spawner is kept in the respawn data, which survives the level
			// change.
			_cachedGameManager.currQuickRespawnerData.lastDestSpawner = portalScript.destinationSpawner;

		// ----------------
		// ============ JUMP MOVE ACTIVATOR ============
		} else if (col.CompareTag("JumpMoveActivator")) {
			JumpMoveActivator jma = col.GetComponent<JumpMoveActivator>();

			// A jump bubble is activated and saved only the first time its activator is touched.
			if(!jma.jump.active) {
				jma.jump.Activate();

				_cachedInteractionsManager.PseudoSaveJumpBubble(jma.jump.jumpId);

			}

		// ----------------
		
		// ============ PUP ============
		} else if (col.CompareTag("Pup")) {
			PupBaseBehaviour pbb = col.GetComponent<PupBaseBehaviour>();
			// The picked guard applies each pickup only once, even if the trigger is entered
			// again.
			if (!pbb.picked)
			{
				pbb.PickedUp(true);
				switch (pbb.pup_type)
				{
					case PUP_TYPE.BalletSuit:
						OnPickBalletsuit();
						break;
					case PUP_TYPE.JetPack:
						OnPickJetpack();
						break;
					case PUP_TYPE.InvisbleGauntlets:
						OnPickGauntlets();
						break;
					case PUP_TYPE.Armor:
						OnPickArmor();
						break;
					case PUP_TYPE.EndlessJetpack:
						OnPickEndlessJetpack();
						break;
					default: break;
				}

				// Music is cut to zero and then faded back in after every pickup.
				_cachedSoundManager.SetMusicVolume(0, true);
				_cachedSoundManager.FadeInMusicVolume(1, 2, 2);
			}
		// ----------------
		} else if (col.CompareTag("AutoFireballPauser")) {
			AutoFireballPauser afp = col.GetComponent<AutoFireballPauser>();
			_cachedInteractionsManager.SetAutofireballState(afp.unpauseAll, awakeFireballClip);

			// Control flow for the necrowarp trigger system
			// ============ NECROWARP ============
		} else if (col.CompareTag("Necrowarp")) {

			// Every necrowarp type locks input and cancels the jetpack, so the player cannot move
			// or fly while the ending or warp screen runs.
			LockInput();

			_cachedSoundManager.FadeOutMusicTheme();

			CancelJetpack();

			// The warp's type string picks the branch: dream, earth or endimpossible; any other
			// value warps back to the entrance.
			if (col.GetComponent<NecrowarpScript>().type.Equals("dream")){
				_transform.SetParent(_cachedGameManager.transform);
				// Show final of your nightmare, please wake up.
				_cachedGameManager.UIManager.ShowEndgameZerada(
					() => { OnPickNone(); // Gets you naked 
					});
				_cachedInteractionsManager.SaveCommitedObjs(false);
			} else if (col.GetComponent<NecrowarpScript>().type.Equals("earth")) {

				Log.Debug("Touch Necrowarp:earth. Game ended");
				Singleton<PlatformManager>.instance.SaveLeaderboardScore(_cachedGameManager.playTime);
				PlayerPrefs.SetInt("GameBeaten", 1);
				_cachedSoundManager.PlayAndDestroy(necrowarpClip);
				_cachedGameManager.PauseGame(false, false, 1f);

				if (OnGameOver != null)
					OnGameOver(GameManager.GameMode.Normal);
			} else if (col.GetComponent<NecrowarpScript>().type.Equals("endimpossible")) {

				Log.Debug("Touch Necrowarp:endimpossible. Game ended");
				PlayerPrefs.SetInt("SentLeaderboard", 0);
				Singleton<InteractionsManager>.instance.FinalSave();
				PlayerPrefs.SetInt("GameBeaten", 1);
				// The leaderboard score and BestTime are written only when no BestTime exists or
				// the new playTime is lower; a stored 600 and a playTime of 550 store 550, while
				// 650 keeps 600.
				if (PlayerPrefs.HasKey("BestTime")) {
					float bestTime = PlayerPrefs.GetFloat("BestTime");
					if (bestTime > Singleton<GameManager>.instance.playTime) {
						Singleton<PlatformManager>.instance.SaveLeaderboardScore(_cachedGameManager.playTime);
						PlayerPrefs.SetFloat("BestTime", Singleton<GameManager>.instance.playTime);
					}
				} else {
					Singleton<PlatformManager>.instance.SaveLeaderboardScore(_cachedGameManager.playTime);
					PlayerPrefs.SetFloat("BestTime", Singleton<GameManager>.instance.playTime);
				}
				_cachedGameManager.PauseGame(false, false, 1f);
				_cachedGameManager.UIManager.ShowTerryEndZerada();
				if (OnGameOver != null)
					OnGameOver(GameManager.GameMode.Normal);
			} else {
				_transform.SetParent(_cachedGameManager.transform);

				// The warp screen's callback loads level 2 through LevelManager once the screen
				// has run.
				_cachedGameManager.UIManager.ShowWarpToEntrance(() => Singleton<LevelManager>.instance.LoadLevel(2, false, false, 1));
				_cachedInteractionsManager.SaveCommitedObjs(false);
			}
		// ----------------

		// Control flow for the collectible trigger triggered by the PLAYER
		// ============ COLLECTIBLE ============
		} else if (col.CompareTag("Collectible")) {
			CollectibleScript cs = col.GetComponent<CollectibleScript>();
			// Collect and its sound happen only once per collectible.
			if (!cs.Collected) {
				cs.Collect();
				_cachedSoundManager.PlayAndDestroy(dvdCollectedClip);
			}

		// ----------------
		// ============ FIREBALL TILE ACTIVATOR ============
		} else if (col.CompareTag("FireballTileActivator")) {
			_cachedInteractionsManager.ActivateFireTiles(col.GetComponent<FireballTileId>().id);

		// ----------------
		// ============ ZOMBIE WIPER ============
		} else if (col.CompareTag("ZombieWiper")) {
			_cachedInteractionsManager.WipeZombies();

		// ----------------
		// ============ DEMO SCREEN ============
		} //if
		// DemoWarp only shows the demo screen while the game is not unlocked.
		if (col.CompareTag("DemoWarp") && !GameSettings.IsGameUnlocked) {
			_cachedGameManager.UIManager.ShowDemoScreen();
			_cachedSoundManager.PlayAndDestroy(dvdCollectedClip);
		}
		// ----------------
		// ============ SHOW LOGOS ============
		if (col.CompareTag("LogoShower")) {
			// Both logo tags share the logoShown flag, so only the first logo trigger touched
			// shows anything; its object is destroyed.
			if(!_cachedGameManager.logoShown) {
				_cachedGameManager.UIManager.ShowNecroLogo();
				Destroy(col.gameObject);
				_cachedGameManager.logoShown = true;
			}
		}else if(col.CompareTag("LogoShowTerrys")) {
			if(!_cachedGameManager.logoShown) {
				_cachedGameManager.UIManager.ShowTerrysLogo();
				Destroy(col.gameObject);
				_cachedGameManager.logoShown = true;
			}
		}
		// ----------------

		// ============ AUTOSAVES ============
		if (col.CompareTag("AutoSaveTrigger")) {
			AutoSaveTriggerScript ast = col.GetComponent<AutoSaveTriggerScript>();
			if (ast) {
				// Non-disposable triggers save on every entry; disposable ones save on the first
				// entry only and are then destroyed.
				if (!ast.used || !ast.isDisposble) {
					_cachedGameManager.UIManager.ShowSaveIndicator();
					ast.used = true;

					// pre-save: save that this object has been used.
					_cachedInteractionsManager.PseudoSaveAutoSave(
						col.GetComponent<C2Object>().Uid);
					_cachedInteractionsManager.SaveGame(false);
					if (ast.isDisposble)
						Destroy(col.gameObject);
				}
			}
		}
		// ----------------
		// ============ QUICK RESPAWNER ============
		if (col.CompareTag("QuickRespawner")) {

			// After a death, the first respawner touched is skipped; the return also skips every
			// check below it, including the ITriggerable call.
			if (_ignoreFirstQuickRespawnerAfterDeath)
			{
				_ignoreFirstQuickRespawnerAfterDeath = false;
				return;
			}
			
			// The respawn point sits on the trigger's bottom edge, raised by half the collider
			// height plus skinWidth: a bottom at 2, height 1 and skin 0.02 give y = 2.52 at the
			// trigger's x.
			_cachedGameManager.currQuickRespawnerData.currentRespawnPos = new Vector3(
				col.transform.position.x, col.bounds.min.y + BoxCollider.size.y * 0.5f + _controller.skinWidth);
			_cachedGameManager.currQuickRespawnerData.cameraState = _cachedGameManager.CameraController.cameraStateData;
			_cachedGameManager.currQuickRespawnerData.levelName = Singleton<LevelManager>.instance.currLevelName;
			// Facing is stored as localScale.x, which SetMoveDir keeps at 1 or -1.
			_cachedGameManager.currQuickRespawnerData.playerFacingDirection = _transform.localScale.x;

			// Pre-save, "save commited objects".
			_cachedInteractionsManager.SaveCommitedObjs(_hackInstantSave: true);
		}
		// ----------------
		// ============ TRACTOR RAY ============
		if (col.CompareTag ("TractorRay") && !_inTractorRay) {

			// Entering a tractor ray stops and refuels the jetpack, and the UI bar is hidden
			// below.
			if (GotJetpack)
			{
				CancelJetpack();
				ResetJetpack();
			}

			if (tractorRaySource == null) {
				tractorRaySource = _cachedSoundManager.PlayAndLoop(tractorRayClip, 1f);
			}

			_inTractorRay = true;
			Timing.RunCoroutine(TryResetDash(), "dash_reset_coroutine");

			currRunSpeed = groundRunSpeed;
			// The ray's speed is offset by 25 and scaled by 0.01: speed 125 gives 1.0 upward, 25
			// gives 0, and anything under 25 pulls downward.
			_currTractorRaySpeed = (col.GetComponent<TractorRayData>().speed - 25) * 0.01f;
			_cachedGameManager.UIManager.DeactivateJetpackBar();
		}
		// ----------------
		// ============ Impossible ender ============
		if (col.CompareTag("ImpossibleEnder")) {
			this.LockInput();

			// The bad one will spot you and possess you. be afraid.
			// Before that make the music stop and return the old one.
			if (OnImpossibleEnder != null)
				OnImpossibleEnder();
			_cachedGameManager.UIManager.ActivateWhiteCourtain();
			_cachedSoundManager.FadeOutMusicTheme();
			_cachedSoundManager.PlayAndDestroy(wakeUp);
			_cachedGameManager.CameraController.TerrysDreamEndCameraShake();
		}
		// ----------------

		// ============ KILL PLANE ============
		if (col.CompareTag("SafetyNet") && Time.timeSinceLevelLoad > 1 && !Singleton<LevelManager>.instance.isLoadingLevel) {
			// Kill planes respawn the player without the death sequence, but only after the first
			// second of a level and not during a load.
			Respawn();
		}

		if (col.CompareTag("DontActivateZombieArea")) {
			_inDontAwakeZombieArea = true;
		}
		// ================ INTERFACE CALLS ================
		var fx = col.GetComponent<ITriggerable>();
		// Any component on the collider that implements ITriggerable is given the player's
		// collider.
		if (fx != null) {
			fx.OnTrigger(BoxCollider);
		}
		// ----------------
	} 

	protected virtual void OnTriggerExitEvent(Collider2D col)
	{
		// Control flow for the tractor ray triggered by the PLAYER
		// ============ TRACTOR RAY ============
		if (col.CompareTag("TractorRay")) {
			// Leaving a ray restores gravity and dashing and stops its sound.
			ExitTractorRay();
		}
		// ----------------
		if (col.CompareTag("Jump") || col.CompareTag("JumpDestroy")) {
			_inJumper = false;
		}

		if (col.CompareTag("CameraPanner")) {
			// The camera panner is exited when its trigger is left.
			_cameraController.ExitCameraPanner();
		}
		if (col.CompareTag("DontActivateZombieArea")) {
			_inDontAwakeZombieArea = false;
		}
	}

	/// <summary>
	/// Repeats the enter flags on each stay contact so they stay true while overlapping; for
	/// example, _inJumper comes back on inside a pad after Jump's 0.1 s timer clears it.
	/// </summary>
	protected virtual void OnTriggerStayEvent(Collider2D col)
	{
		if (col.CompareTag ("TractorRay")) {
			_inTractorRay = true;
		} //tractorray checks our

		if (col.CompareTag("SafetyNet") && Time.timeSinceLevelLoad > 1 && !Singleton<LevelManager>.instance.isLoadingLevel) {
			Respawn();
		}

		if (col.CompareTag("Jump") || col.CompareTag("JumpDestroy")) {
			_inJumper = true;
		}

		if (col.CompareTag("DontActivateZombieArea")) {
			_inDontAwakeZombieArea = true;
		}
	}

	/// <summary>
	/// Fired only when enabled. Hitbox trigger collider.
	/// </summary>
	protected virtual void OnHitboxTriggerEnterEvent(Collider2D col)
	{
		// Hitbox events come from the child PlayerHitbox, which only fires while enabled, and not
		// from the controller.
		if (col.CompareTag("Lethal") || col.CompareTag("Spike") && !GotArmor) {
			PlayerDies();

		} else if (col.CompareTag("Torch")) {
			col.GetComponent<TorchBehaviour>().LightUp();

		} else if (col.CompareTag("Zombie")) {
			ZombieBehaviour zombie = col.GetComponent<ZombieBehaviour>();
			// A zombie dies only when the player dashes into it with gauntlets and they move in
			// opposite directions: player x +20 and zombie x -1 give signs 1 and -1. Mathf.Sign(0)
			// is 1, so a zombie with zero x velocity counts as moving right.
			if (_isDashing && GotGauntlets && Mathf.Sign(_velocity.x) == -Mathf.Sign(zombie._velocity.x)) {
				if (GameSettings.TouchVibration) Vibration.VibrateHeavy();
				_cachedSoundManager.PlayAndDestroy(deathPunchClip);
				zombie.ZombieDies(zombie.transform.position - _transform.position);

			} else {
				PlayerDies();
			} //ifdash	
		}//tags
	}
	// ################################################################################################
	// class code

	public void OnLevelTransition()
	{
		// Clears dash buffering and speed so nothing carries across a load, and re-arms the
		// landing-sound skip so the landing at the new spawn point is silent.
		currRunSpeed = groundRunSpeed;
		normalizedHorizontalSpeed = 0;
		dashBuffer = MOVE_DIR.NONE;
		_dashTimer = 0;
		_ignoreFirstQuickRespawnerAfterDeath = false;
		_canDash = false;
		_ignoreFirstGroundPoundAudio = true;
	}

	void Awake()
	{
		// Fetched in Awake because OnEnable, which Unity calls next, reads the BoxCollider bounds.
		BoxCollider = GetComponent<BoxCollider2D>();	// Collider;
	}

	// Use this for initialization
	protected virtual void Start()
	{
		// initialize this script
		_transform = transform;
		_animator = GetComponent<Animator>();
		_controller = GetComponent<CharacterController2D>();
		// The hitbox must be the first child of the player.
		_playerHitbox = _transform.GetChild(0).GetComponent<PlayerHitbox>();
		_spriteRenderer = GetComponent<SpriteRenderer>();
			
		// listen to some events for illustration purposes
		_controller.onControllerCollidedEvent += OnControllerCollider;
		// Once these are wired, collisions, triggers and hitbox events reach this component;
		// before Start, none arrive.
		_controller.onTriggerEnterEvent += OnTriggerEnterEvent;
		_controller.onTriggerStayEvent += OnTriggerStayEvent;
		_controller.onTriggerExitEvent += OnTriggerExitEvent;

		_playerHitbox.onTriggerEnterEvent += OnHitboxTriggerEnterEvent;

		// Level loads call OnLevelTransition until OnDisable unsubscribes it.
		LevelManager.OnLevelLoaded += OnLevelTransition;

		_cameraController = Camera.main.GetComponent<CameraController>();

		_canMove = true;
		_canDash = true;
		_isDashing = false;
		_inTractorRay = false;
		// Keeps the inspector gravity so it can be restored after tractor rays set gravity to 0.
		_initialGravity = gravity;
		_isDead = false;
		_jetpackState = JetpackState.Off;
		inputLocked = false;
		// The jetpack starts with a full tank, so the first use goes through WarmingUp.
		jetpackTimer = jetpackDuration;
		_ignoreFirstQuickRespawnerAfterDeath = false;
		_ignoreFirstGroundPoundAudio = true;

		UpdatePlayerInputSetup();
	}

	void OnDisable()
	{
		LevelManager.OnLevelLoaded -= OnLevelTransition;
	}

	/// <summary>
	/// Only one of Update and FixedUpdate runs InternalUpdate, chosen by
	/// ApplicationManager.HackForceFixed; the animator is refreshed every rendered frame either
	/// way.
	/// </summary>
	void Update()
	{
		// I have tested this... HACKS here create a weird bug that last between restart levels and it comes back on the next restart....crazy.
		if (!ApplicationManager.HackForceFixed)
		{
			InternalUpdate();
		}
		UpdateAnimator();
	}


	void FixedUpdate()
	{
		if (ApplicationManager.HackForceFixed)
		{
			InternalUpdate();
		}
	}

	void UpdateAnimator()
	{
		_playerAnimationState.UpdateAnimator(_animator, _lastPlayerAnimationState);
		_lastPlayerAnimationState = _playerAnimationState;
	}

	protected void InternalUpdate()
	{

		// While paused, nothing runs, including storing the input state.
		if (_cachedGameManager.paused)
			return;
			
		if (!_isDead)
		{
			// Grounded needs the controller's ground flag and a vertical speed within ±0.01, so a
			// frame moving up off the ground does not count.
			_playerAnimationState.Grounded = _controller.isGrounded && (_velocity.y <= 0.01f && _velocity.y >= -0.01f);
		}

		// Fetch some input data and store it as the InputState
		if (Time.frameCount == _lastInputState.FrameCount)
		{
			// A second InternalUpdate in the same rendered frame, such as several fixed steps,
			// reuses the stored state through ResetWas instead of reading the bindings again.
			_inputState = _lastInputState;
			_inputState.ResetWas();
		}
		else
		{
			_inputState = new NecroInputState()
			{
				FrameCount = Time.frameCount,

				RightIsPressed = CharacterInput.Right.IsPressed,
				RightWasPressed = CharacterInput.Right.WasPressed,
				RightWasReleased = CharacterInput.Right.WasReleased,
				LeftIsPressed = CharacterInput.Left.IsPressed,
				LeftWasPressed = CharacterInput.Left.WasPressed,
				LeftWasReleased = CharacterInput.Left.WasReleased,
			};
		}

		// Standing on ground or a one-way platform refuels the jetpack, unless it is warming up or
		// thrusting, and re-enables dashing.
		if (_controller.isGrounded || _controller.isOnOneWayPlatform)
		{
			// Reset the jetpack when grounded
			if (GotJetpack && _jetpackState != JetpackState.WarmingUp && _jetpackState != JetpackState.On)
			{
				_cachedGameManager.UIManager.DeactivateJetpackBar();
				ResetJetpack();
			}

			// ENABLE DASH ON GROUND
			_canDash = true;
			_justBrokeTile = false; 

		} //ground
		
		HandleVibration();

		if (_canMove)
		{
			if (!inputLocked)
			{
				HandleInput();
			}

			// Check for jetpack and update the highlightbar.
			if (GotJetpack)
			{
				_cachedGameManager.UIManager.UpdateJetpackBar(jetpackTimer);
			}

			if (GotBalletsuit && _jetpackState != JetpackState.On)
			{
				CheckDashTimer();
			}

			if (_inTractorRay) 
			{
				HandleTractorRay();
			}

			SetWalkAnimation();
			CalcMoveVelocity();

			GroundPoundAudio();
		}// canmove
		else
		{
			// When movement is off, as during death, the player is held still and the animator
			// shows a grounded idle.
			_velocity = Vector2.zero;
			_controller.velocity = Vector2.zero;
			_playerAnimationState.Grounded = true;
			_playerAnimationState.Walk = 0.0f;
			_playerAnimationState.yVelocity = 0.0f;
		}

		_lastInputState = _inputState;
	} //internalupdate

	void GroundPoundAudio()
	{
		if (_ignoreFirstGroundPoundAudio)
		{
			_ignoreFirstGroundPoundAudio = false;
			return;
		} // if

		// throttling the gorund pounding audio to avoid overlaps
			
		if (Time.time - _lastGroundPoundSound > 0.1 && _controller.collisionState.becameGroundedThisFrame) {
			// The sound plays only on the frame the controller lands, and at most once every 0.1
			// s.
			_cachedSoundManager.PlayAndDestroy(groundPoundingClip);
			_lastGroundPoundSound = Time.time;
		}	
	}



	/// <summary>
	/// Lets other code make the next landing silent.
	/// </summary>
	public void IgnoreNextGroundPoundAudio()
	{
		_ignoreFirstGroundPoundAudio = true;
	}

	/// <summary>
	/// Because of the Conditional attributes, calls to this method are compiled only in Android or
	/// iOS builds; elsewhere they are removed.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	[System.Diagnostics.Conditional("UNITY_IOS")]
	void HandleVibration()
	{
		if (GameSettings.TouchVibration && (_inputState.RightWasPressed || _inputState.LeftWasPressed))
		{
			Vibration.Vibrate(35);
		}
	}

	void HandleInput()
	{

		// While set, input handling is skipped each frame until some control changes state.
		if (HACKjustUnlockedInput)
		{
			if(!ApplicationManager.instance.Input.Any.HasChanged) // This is the CheckButtonDown of the old input system of unity.
				return;

			Debug.Log("Any changed!");
			HACKjustUnlockedInput = false;

		}

		// Holding both directions drives the jetpack, and any other input cancels it; it is
		// blocked while rising from a pad and inside tractor rays.
		if (!_waitJumpApex && GotJetpack && !_inTractorRay) {
			if (_inputState.LeftIsPressed && _inputState.RightIsPressed)			
				HandleJetpack();
			else {
				if (_jetpackState == JetpackState.On && (_inputState.LeftWasReleased || _inputState.RightWasReleased)) { 
					CancelJetpack ();
				} else {
					CancelJetpack();
				}
			} //jetpack on
		} //jetpack on

		// Taps feed the dash buffer only with the ballet suit, while not dashing and while the
		// jetpack is not thrusting.
		if (_jetpackState != JetpackState.On && !_isDashing && GotBalletsuit) {
			if (_inputState.RightWasPressed) {			// Check timers using Unity's InControl input
				CheckDash(MOVE_DIR.RIGHT);
			} else if (_inputState.LeftWasPressed) {
				CheckDash(MOVE_DIR.LEFT);
			}
		} else if (_isDashing) {
			// Tapping against the current dash drops speed to groundRunSpeed at once.
			if ((_inputState.RightWasPressed && lastDashDir.Equals(MOVE_DIR.LEFT)) || (_inputState.LeftWasPressed && lastDashDir.Equals(MOVE_DIR.RIGHT)))
					currRunSpeed = groundRunSpeed;
		}

		// Handle the normal movement
		if (_jetpackState != JetpackState.On){
			// Both sides held means the jetpack, so walking stops.
			if (_inputState.RightIsPressed && _inputState.LeftIsPressed){ // If it was a fluke that made it true, don't sweat it
				normalizedHorizontalSpeed = 0;
			} else if (_inputState.RightIsPressed) { // This is the main purpose of the update; to register holding as well as tapping :P
				SetMoveDir(1);
			} else if (_inputState.LeftIsPressed) {
				SetMoveDir(-1);
			} else if(!_isDashing){
				// During a dash, x velocity is normalizedHorizontalSpeed × dashXspeed, so a dash
				// held right moves at 1 × 20 = 20 and one with no key held has no x velocity.
				normalizedHorizontalSpeed = 0;
			}
		}
	}// Handle Input
	
	void HandleHackInput()
	{
		// use shift for cursor toggle
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			if (Input.GetKeyDown(KeyCode.M))
			{
				Cursor.visible = !Cursor.visible;
			} //mouse hip
		} //shift

		if (Input.GetKey(KeyCode.LeftControl))
		{
			if (Input.GetKeyDown(KeyCode.K))
			{

				PlayerDies();
			} // kill
				
			if (Input.GetKeyDown(KeyCode.J))
			{
				OnPickJetpack(false);
			} //jetpack
				
			if (Input.GetKeyDown(KeyCode.I))
			{
				DEBUG_INVINCIBLE = !DEBUG_INVINCIBLE;
			} //toggle invincibility

			if (Input.GetKeyDown(KeyCode.T))
			{
				Time.timeScale =  Time.timeScale >= 1f ? 0.1f : 1f;
			}
		} //ctrl
	} // check hack


	/// <summary>
	/// Advances the buffered-tap timer and drops the buffer once dashBufferTimeLimit passes, so a
	/// late second tap starts a new buffer.
	/// </summary>
	void CheckDashTimer() {
		if (dashBuffer != MOVE_DIR.NONE) {
			_dashTimer += Time.deltaTime;
			if (_dashTimer > dashBufferTimeLimit) {
				// Reset back to null
				_dashTimer = 0;
				dashBuffer = MOVE_DIR.NONE;
			}
		}
	} // check dash timer

	/// <summary>
	/// A first tap stores dir with the timer at 0. A second tap in the same direction at 0.2 s,
	/// with _canDash set, fires DoDash. At 0.3 s the buffer has already been cleared, so the tap
	/// starts a new buffer.
	/// </summary>
	void CheckDash(MOVE_DIR dir) {
		// Holding the opposite side while tapping clears the buffer and timer.
		if ((_inputState.RightIsPressed && dir == MOVE_DIR.LEFT)
				|| (_inputState.LeftIsPressed && dir == MOVE_DIR.RIGHT)) {
				// Invalid dash
				lastDashDir = MOVE_DIR.NONE;
				dashBuffer = MOVE_DIR.NONE;
				_dashTimer = 0;
		}

		if (dir == dashBuffer && _dashTimer <= dashBufferTimeLimit && _canDash) {			// It's a valid dash!
			// Inside a tractor ray a valid double tap is still recorded as lastDashDir, but no
			// dash happens.
			if (!_inTractorRay) DoDash();
			// We won't count this as the last dash until the player finishes it
			lastDashDir = dir;
		} else {
			// Invalid dash
			lastDashDir = MOVE_DIR.NONE;
			//  Important: We don't want to restart the timer where the player has dashed to the same direction twice already
			if (dashBuffer != dir)
				_dashTimer = 0;
			dashBuffer = dir;
		} //dashcheck
	} // check dash

	/// <summary>
	/// With the endless jetpack, every dash also refuels the jetpack.
	/// </summary>
	void DoDash() {
		if (GotEndlessJetpack)
		{
			ResetJetpack();
		}

		// Reset buffer
		_cachedSoundManager.PlayAndDestroy(dashClip);
		dashBuffer = MOVE_DIR.NONE;
		// Dashing stays off until TryResetDash sees the player grounded, or a jump or jetpack
		// thrust turns it back on.
		_canDash = false;
		_animator.SetTrigger("Dash");
		_velocity.y = dashYSpeed;
		_velocity.x = dashXspeed;
		normalizedHorizontalSpeed = 0;
		currRunSpeed = dashXspeed;
		_isDashing = true;

		// Invoke uses the method's name as a string, so renaming AfterDash would silently stop
		// dashes ending.
		Invoke("AfterDash", dashTWindow);
		// Any earlier reset coroutine is killed first, so only one polls for ground.
		Timing.KillCoroutines("dash_reset_coroutine");
		Timing.RunCoroutine(TryResetDash(), "dash_reset_coroutine");
	}

	public void AfterDash() {
		_dashTimer = 0;
		lastDashDir = MOVE_DIR.NONE;
		_justBrokeTile = false;
		_isDashing = false;
	}

	/// <summary>
	/// Checks every 0.02 s until grounded. The loop exits only when isGrounded is true, so the last
	/// line sets _canDash to true. It runs under a tag so DoDash and Jump can kill it.
	/// </summary>
	IEnumerator<float> TryResetDash()
	{
		// Wait for at least 1 frame.
		lastDashDir = MOVE_DIR.NONE;

		yield return Timing.WaitForOneFrame;

		while (!_controller.isGrounded)
		{
			yield return Timing.WaitForSeconds(0.02f);
		}
		_canDash = _controller.isGrounded;
	}

	void EnableDash()
	{
		_canDash = true;
	}

	/// <summary>
	/// Runs each frame both directions are held. A full tank goes Off → WarmingUp → On. A partial
	/// tank goes straight On minus the restart charge. An empty tank goes to Overheat, which
	/// cancels back to Off.
	/// </summary>
	void HandleJetpack()
	{
		switch (_jetpackState)
		{
			case JetpackState.Off:

				// Initial check for the full timer length.
				if (jetpackDuration.Equals(jetpackTimer))
				{
					// Exact equality holds only after ResetJetpack refills the tank, since any use
					// subtracts from the timer.
					_jetpackState = JetpackState.WarmingUp;
				}
				else
				{
					_jetpackState = JetpackState.On;

					// Penalize player with less jetpack usage on quick jetpack on-off.
					jetpackTimer -= JetpackReUsePunishment;
				}
				break;
			case JetpackState.WarmingUp:
				// Every active frame clears the dash buffer, so the taps used to hold both sides
				// don't register as a dash.
				_dashTimer = 0f; dashBuffer = MOVE_DIR.NONE;
	
				jetpackTimer -= Time.deltaTime;

				// Elapsed time is worked out from spent fuel: with 1.4 s of fuel, 0.06 s of
				// warm-up leaves 1.34, giving 0.06 > 0.05, so thrust starts.
				float tick = jetpackDuration - jetpackTimer;
				if (tick > jetpackWarmupTime)
				{
					_jetpackState = JetpackState.On;
				}
				break;
			case JetpackState.On:
				_dashTimer = 0f; dashBuffer = MOVE_DIR.NONE;
				
				if (jetpackTimer > 0)
				{
					UpdateJetpack();
				}
				else
				{
					// Overheat lasts one frame, until the next call cancels it.
					_jetpackState = JetpackState.Overheat;
				}
				break;
			case JetpackState.Overheat:
				CancelJetpack();
				break;
			default: break;
		}
	} //handle jetpack

	/// <summary>
	/// Each thrust frame sets y velocity to 2 before gravity, so at a 0.02 s step CalcMoveVelocity
	/// turns it into 2 − 25 × 0.02 = 1.5. Each frame also restores dashing.
	/// </summary>
	void UpdateJetpack()
	{
		if (!_inTractorRay && !_waitJumpApex)
		{
			_canDash = true;
			jetpackParticles.gameObject.SetActive(true);
			// Particles and the looping sound start only when the particles are not already
			// emitting.
			if (!jetpackParticles.isEmitting)
			{
				jetpackParticles.Play();
				if (jetpackSource == null)
				{
					jetpackSource = _cachedSoundManager.PlayAndLoop(jetpackClip, 1f);
				}
			}

			_playerAnimationState.Jetpacking = true;
			_jetpackState = JetpackState.On;
			_velocity.y = 2f;

			// update the available duration and the visual HighLightJetpackCanvas bar
			jetpackTimer -= Time.deltaTime;
			_cachedGameManager.UIManager.ActivateJetpackBar();
		} //not tractor ray and we haven't just jumped
	}

	/// <summary>
	/// Refills the tank and turns the jetpack off, without touching sound or animation.
	/// </summary>
	void ResetJetpack()
	{
		_jetpackState = JetpackState.Off;
		jetpackTimer = jetpackDuration;
	}

	/// <summary>
	/// Stops thrust, its sound and its animation flag, but leaves the fuel as it is.
	/// </summary>
	private void CancelJetpack()
	{
		_jetpackState = JetpackState.Off;
		if(jetpackSource)
		{
			jetpackSource.StopSound();
			jetpackSource = null;
		}
		
		if (GotJetpack)
		{
			_playerAnimationState.Jetpacking = false;
		}
	}

	protected void SetWalkAnimation()
	{
		//Important: Don't animate our walk if we are hitting a wall
		if (_controller.isGrounded) {
			// The walk blend is 0 against a wall even while a direction is held.
			_playerAnimationState.Walk = _controller.hitWall ? 0 : Mathf.Abs(normalizedHorizontalSpeed);
		} else {
			// In the air, yVelocity is 1 when rising or at exactly 0 and 0 when falling, since
			// Mathf.Sign(0) is 1.
			_playerAnimationState.yVelocity = Mathf.Clamp01(Mathf.Sign(_velocity.y));
		}
	} // setwalk

	protected virtual void CalcMoveVelocity()
	{
		
		// currRunSpeed keeps dash speed only while _isDashing is set.
		if (!_isDashing) currRunSpeed = groundRunSpeed;

		// Apply our horizontal speed
		_velocity.x = normalizedHorizontalSpeed * currRunSpeed;
		
		// Right after a tile break, upward motion is cancelled and gravity skipped for that step.
		if (_justBrokeTile && _velocity.y > 0f)
		{
			_velocity.y = 0f;
		}
		else
		{
			// Apply gravity
			_velocity.y = Mathf.Clamp(_velocity.y + gravity * ApplicationManager.CurrDeltaTime, yVelocityMin, yVelocityMax);
		}

		// The jump apex is reached once vertical velocity is no longer positive, which frees the
		// jetpack again.
		if (_waitJumpApex && _velocity.y <= 0)
		{
			_waitJumpApex = false;
		}

		// The controller moves by one step's displacement and resolves collisions; the velocity it
		// reports replaces _velocity.
		_controller.move (_velocity * ApplicationManager.CurrDeltaTime);

		// grab our current _velocity to use as a base for all calculations
		_velocity = _controller.velocity;
		normalizedHorizontalSpeed = 0;
	} // calcmove

	/// <summary>
	/// Sets localScale.x to exactly dir, so the sprite faces the way of the last move.
	/// </summary>
	protected virtual void SetMoveDir (int dir)
	{
		normalizedHorizontalSpeed = dir;
		_transform.localScale = _transform.localScale.WithX(dir);
	}

	/// <summary>
	/// Ignored while dead or within 0.05 s of the last jump. Each jump cancels and refuels the
	/// jetpack, eases the player to the pad's height, and sets the upward velocity.
	/// </summary>
	public virtual void Jump (bool destroy, Vector3 jumpPos) {
		if (Time.time - _lastJumpTime < 0.05f || _isDead)
			return;
		CancelJetpack ();
		ResetJetpack ();
		jetpackTimer = jetpackDuration;
		_cachedGameManager.UIManager.DeactivateJetpackBar ();

		// Bounce in center with player
		float heightDiff = jumpPos.y - transform.position.y;
		// A blendable relative move over 0.1 s, so it adds to the controller's own movement
		// instead of overriding it.
		_transform.DOBlendableLocalMoveBy(new Vector3(0, heightDiff, 0), 0.1f, false);

		// Destroying the previous timer keeps an earlier pad's countdown from clearing _inJumper
		// too soon.
		if(inJumperTimer != null)
			inJumperTimer.Destroy();

		inJumperTimer = Timer.Countdown(0.1f, () => {
			_inJumper = false;
		});

		if (destroy) {
			_cachedSoundManager.PlayAndDestroy(jumpDestroyClip);
			_velocity.y = jumpDestroyHeight;
		} else {
			_cachedSoundManager.PlayAndDestroy(jumpClip);
			_velocity.y = jumpHeight;
		}

		// Blocks the jetpack until the rise ends, as checked in CalcMoveVelocity.
		_waitJumpApex = true;

		// Killing the coroutine and setting _canDash allows one dash in the air after a bounce.
		Timing.KillCoroutines("dash_reset_coroutine");

		// We want to be able to dash immediately after landing from a jump
		_canDash = true;

		_lastJumpTime = Time.time;
	}

	/// <summary>
	/// Runs once per life: _isDead and DEBUG_INVINCIBLE guard it. The player is frozen, collisions
	/// are ignored and input is locked until the DeathFlash coroutine calls Respawn.
	/// </summary>
	public void PlayerDies() {
		if (!DEBUG_INVINCIBLE && !_isDead) {

			GameManager.PlayerDying = true;
			
			ExitTractorRay();

			// Collisions stay off until OnCompleteRespawn, after the respawn blink.
			_controller.ignoreCollisions = true;

			_cachedSoundManager.PlayAndDestroy(deathClip);

			_velocity = Vector3.zero;
			_controller.velocity = Vector3.zero;
			_canMove = false;
			// The animator stays frozen until the 0.5 s timer that Respawn starts.
			_animator.speed = 0;

			Timing.RunCoroutine(DeathFlash(), "death-flash");
			_controller.UnparentMovingBlock();
			_controller.UnparentOneWayMoving();

			_isDashing = false;

			if (GameSettings.TouchVibration) {
				Vibration.VibrateHeavy();
			}

			if (GotJetpack)
			{
				CancelJetpack();
				_cachedGameManager.UIManager.DeactivateJetpackBar();
			}

			_playerAnimationState.Grounded = true;
			_playerAnimationState.Walk = 0.0f;
			_playerAnimationState.yVelocity = 0.0f;

			_isDead = true;
			// Makes the respawn trigger at the respawn point skip its first touch after
			// reappearing.
			_ignoreFirstQuickRespawnerAfterDeath = true;

			LockInput();

			if(OnPlayerDies != null)
				OnPlayerDies();
		} // sorry I'm dead
	}// sorry I'm dead
	
	/// <summary>
	/// Three cycles of 0.05 s hidden and 0.05 s flashing take 0.3 s before Respawn runs.
	/// </summary>
	IEnumerator<float> DeathFlash()
	{
		_spriteRenderer.material.SetFloat("_FlashAmount", 1f);
		for (int i = 0; i < 3; i++)
		{
			yield return Timing.WaitForSeconds(0.05f);
			// The renderer is checked after each wait because the object may be destroyed
			// meanwhile.
			if (_spriteRenderer)
			{
				_spriteRenderer.material.SetFloat("_FlashAmount", 0f);
				_spriteRenderer.material.SetColor("_Color", Color.clear);
			}


			yield return Timing.WaitForSeconds(0.05f);
			if (_spriteRenderer)
			{
				_spriteRenderer.material.SetFloat("_FlashAmount", 1f);
				_spriteRenderer.material.SetColor("_Color", Color.white);
			}
			

		} //for
			
		// respawn (see you in the next life!)
		Respawn();
	} // deathflash

	public void Respawn() {

		// If we haven't been played. Ignore request
		if (_controller == null)
		{
			// Without a controller, Start has not run yet, so there is nothing to restore.
			return;
		}


		_controller.ResetCollisionFlags();

		_controller.UnparentMovingBlock();
		_controller.UnparentOneWayMoving();

		_controller.velocity = Vector3.zero;
		_velocity = Vector3.zero;
		currRunSpeed = groundRunSpeed;
		gravity = _initialGravity;
		_cachedSoundManager.PlayAndDestroy(respawnClip);

		// The position comes from the last QuickRespawner touched.
		_transform.position = _cachedGameManager.currQuickRespawnerData.currentRespawnPos;

		float playerCachedDirection = _cachedGameManager.currQuickRespawnerData.playerFacingDirection;
		// A stored facing of 0, as in respawn data that was never set, becomes -1; 1 and -1 are
		// kept.
		playerCachedDirection = playerCachedDirection == 0 ? -1 : playerCachedDirection;
		_transform.localScale = _transform.localScale.WithX(playerCachedDirection);

		_cachedInteractionsManager.ResetZombiesPosition();
		_cachedInteractionsManager.ResetZombies();

		_spriteRenderer.material.SetFloat("_FlashAmount", 0f);
		_spriteRenderer.material.SetColor("_Color", Color.white);
			// Six 0.1 s yoyo loops blink the sprite for 0.6 s, after which OnCompleteRespawn
			// re-enables collisions.
			_spriteRenderer.DOColor(Color.clear,0.1f).SetLoops(6,LoopType.Yoyo).OnComplete(OnCompleteRespawn);

		CancelJetpack();
		// With the ballet suit, the animator is rebound and any dash state ended.
		if (GotBalletsuit)
		{
			_animator.Rebind();
			AfterDash();
		}
		_isDead = false;
		_playerAnimationState.Grounded = true;
		_playerAnimationState.Walk = 0.0f;
		_playerAnimationState.yVelocity = 0.0f;

		_playerAnimationState.ForceUpdateAnim(_animator);
		// A player that respawns standing on ground stays held still until the 0.5 s timer, and
		// its landing flag is forced on; in the air, movement starts at once.
		_canMove = !CheckGrounded();
		//Force CP to make horizontal speed zero
		_controller.collisionState.becameGroundedThisFrame = !_canMove;

		// After 0.5 s, input unlocks, the animator resumes, movement is allowed, and respawners
		// count again.
		Timer.Countdown(0.50f, () => { UnlockInput(); if(_animator != null) { _animator.speed = 1; } _canMove = true; _ignoreFirstQuickRespawnerAfterDeath = false;});
			
		// Restore to quickrespawner cameracontroller state
		_cameraController.SetStateFromRespawn();

		if (OnPlayerRespawn != null)
		{
			OnPlayerRespawn();
		}

		GameManager.PlayerDying = false;

	} //restart partial
	
	/// <summary>
	/// Casts down from the collider's bottom-left corner for skinWidth against platformMask;
	/// RaycastHit2D converts to true when it hit something.
	/// </summary>
	bool CheckGrounded()
	{
		RaycastHit2D hit = Physics2D.Raycast(BoxCollider.bounds.min, Vector2.down, _controller.skinWidth, _controller.platformMask);
		return hit;
	}
	
	/// <summary>
	/// Runs when the respawn blink ends: it wakes nearby zombies unless inside a no-wake area, then
	/// turns collisions back on.
	/// </summary>
	void OnCompleteRespawn()
	{
		_spriteRenderer.color = Color.white;

		if(!_inDontAwakeZombieArea)
		{
			_cachedInteractionsManager.ActivateNearbyZombies(_transform.position, null);
		}
		
		_controller.ignoreCollisions = false;
	}

	/// <summary>
	/// Gravity is 0 while in the ray, so CalcMoveVelocity leaves the fixed ray speed unchanged each
	/// step.
	/// </summary>
	void HandleTractorRay () {
		if (tractorRaySource == null) {
			tractorRaySource = _cachedSoundManager.PlayAndLoop(tractorRayClip, 1f);
		}

		gravity = 0f;
		_velocity.y = _currTractorRaySpeed;
	} //handle tractor



	/// <summary>
	/// Also called on death, so gravity, dashing and the sound are restored before respawn.
	/// </summary>
	protected virtual void ExitTractorRay () {

		if (tractorRaySource != null) {
			_cachedSoundManager.StopSound(tractorRaySource);
		}
		tractorRaySource = null;

		// Enable our dash now that we've left the tractor ray
		_canDash = true;
		gravity = _initialGravity;
		_inTractorRay = false;
	} // exit tractor ray

	/// <summary>
	/// Removes every ability: the naked animator, no jetpack, no dash, an empty _pupLevel.
	/// </summary>
	public void OnPickNone()
	{
		_animator.runtimeAnimatorController = NakedAnimator;
		_playerAnimationState.ForceUpdateAnim(_animator);
		CancelJetpack();
		AfterDash();
		_cachedGameManager.UIManager.DeactivateJetpackBar();
		_pupLevel = PowerUpLevels.None;
	} // you're fired

	/// <summary>
	/// Each pickup swaps the animator controller, forces the current animation state onto it and
	/// ORs its bit into _pupLevel, so earlier abilities are kept.
	/// </summary>
	public void OnPickBalletsuit(bool showHint = true)
	{
		_animator.runtimeAnimatorController = BalletSuitAnimator;
		_playerAnimationState.ForceUpdateAnim(_animator);
		_pupLevel |= PowerUpLevels.BalletSuit;
		
		if (showHint)
		{
			_cachedGameManager.UIManager.ShowPupHint(PUP_TYPE.BalletSuit);
		}
	} // DANCE

	public void OnPickGauntlets(bool showHint = true)
	{
		_animator.runtimeAnimatorController = InvisibleGauntletAnimator;
		_playerAnimationState.ForceUpdateAnim(_animator);
		_pupLevel |= PowerUpLevels.InvisibleGauntlets;
		
		if (showHint)
		{
			_cachedGameManager.UIManager.ShowPupHint(PUP_TYPE.InvisbleGauntlets);
		}
	}

	public void OnPickJetpack(bool showHint = true)
	{
		_animator.runtimeAnimatorController = JetPackAnimator;
		_playerAnimationState.ForceUpdateAnim(_animator);
		_pupLevel |= PowerUpLevels.JetPack;
		
		if (showHint)
		{
			_cachedGameManager.UIManager.ShowPupHint(PUP_TYPE.JetPack);
		}
	}

	public void OnPickArmor(bool showHint = true)
	{
		_animator.runtimeAnimatorController = ArmoredSuitAnimator;
		_playerAnimationState.ForceUpdateAnim(_animator);
		_pupLevel |= PowerUpLevels.ArmoredSuit;
		
		if (showHint)
		{
			_cachedGameManager.UIManager.ShowPupHint(PUP_TYPE.Armor);
		}
	}

	public void OnPickEndlessJetpack(bool showHint = true)
	{
		_animator.runtimeAnimatorController = ArmoredSuitAnimator;
		_playerAnimationState.ForceUpdateAnim(_animator);
		_pupLevel |= PowerUpLevels.EndlessJetpack;

		if (showHint)
		{
			_cachedGameManager.UIManager.ShowPupHint(PUP_TYPE.EndlessJetpack);
		}
	}

	/// <summary>
	/// Bits are applied in a fixed order, so the last one present chooses the animator: BalletSuit
	/// plus JetPack leaves JetPackAnimator active.
	/// </summary>
	public void SetPupLevel(PowerUpLevels bit, bool showHint)
	{
		if ((bit & PowerUpLevels.BalletSuit) != 0) OnPickBalletsuit(showHint);
		if ((bit & PowerUpLevels.InvisibleGauntlets) != 0) OnPickGauntlets(showHint);
		if ((bit & PowerUpLevels.JetPack) != 0) OnPickJetpack(showHint);
		if ((bit & PowerUpLevels.ArmoredSuit) != 0) OnPickArmor(showHint);
		if ((bit & PowerUpLevels.EndlessJetpack) != 0) OnPickEndlessJetpack(showHint);
	}

	/// <summary>
	/// Fetches the animator itself in case Start has not run, and leaves _pupLevel unchanged.
	/// </summary>
	public void SetNaked()
	{
		if (_animator == null)
		{
			_animator = GetComponent<Animator>();
		}

		_animator.runtimeAnimatorController = NakedAnimator;
		_playerAnimationState.ForceUpdateAnim(_animator);
	} // naked

	public void LockInput()
	{
		inputLocked = true;
	} // don't do anythign

	public void UnlockInput()
	{
		// Clearing speed and the dash buffer stops input from before the lock from acting once
		// unlocked.
		inputLocked = false;

		normalizedHorizontalSpeed = 0;
		dashBuffer = MOVE_DIR.NONE;
	} // player can do stuff now!

	void OnApplicationPause(bool isPaused)
	{
		// The game is saved when the application is paused.
		if (isPaused)
		{		
			_cachedInteractionsManager.SaveGame(false);
		} //ispaused
	} //onapplicationpause

	private void OnEnable()
	{
		// Cache the collider dimensions in world units.
		HackWorldPlayerHalfWidth =  BoxCollider.bounds.extents.x;
		HackWorldPlayerWidth =  BoxCollider.bounds.size.x;
		HackWorldPlayerHalfHeight = BoxCollider.bounds.extents.y;
		HackWorldPlayerHeight = BoxCollider.bounds.size.y;

		// Unity calls OnEnable after Awake, so BoxCollider above is already set when its bounds
		// are read.
		_cachedGameManager = Singleton<GameManager>.instance;
		_cachedInteractionsManager = Singleton<InteractionsManager>.instance;
		_cachedSoundManager = Singleton<SoundManager>.instance;

	} //hackreposition



	private const float HackMaxOffset = 0.35f;
	/// <summary>
	/// Each axis is clamped to ±0.35 before moving, and an error is logged when it goes out of
	/// range; an offset of (0.5, -0.1) moves the player by (0.35, -0.1).
	/// </summary>
	public void HackFixPosition(Vector2 offset)
	{
		if (Mathf.Abs(offset.x) > HackMaxOffset || Mathf.Abs(offset.y) > HackMaxOffset)
		{
			CatLog.Error("HackFixPostion received a big offeset, something seems wrong! offset:({0},{1}) will clamp to try to keep things working.", offset.x, offset.y);
		}

		// Railguard th offset before move the Player Transform about it.
		Vector2 correctedOffset = new Vector2(Mathf.Clamp(offset.x, -HackMaxOffset, HackMaxOffset), Mathf.Clamp(offset.y, -HackMaxOffset, HackMaxOffset));

		// Moves the controller's transform directly, outside the controller's collision checks.
		_controller._transform.Translate(correctedOffset);
	} // hackfixPosition

	/// <summary>
	/// Jetpack phases run by HandleJetpack; UpdateJetpack, CancelJetpack and ResetJetpack also set
	/// them.
	/// </summary>
	private enum JetpackState
	{
		Off,
		WarmingUp,
		On,
		Overheat,
	}
}
