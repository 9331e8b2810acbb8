using System;
using System.Collections.Generic;
using Cat.GameManagement;
using UnityEngine;

/// <summary>
/// Level state of the common gameplay scene: records what the player used in the level
/// ("pseudo-save"), commits it to the save data at quick respawners and saves, undoes what was
/// not committed when the player respawns, and restores it all when a level loads.
/// </summary>
public class InteractionsManager : Singleton<InteractionsManager>
{
	private const float ZombieWakeRadius = 8f;

	private string _levelName;

	private PerLevelSaveData _level = new PerLevelSaveData().Copy();

	// What to undo on a respawn, with its key in _level.savedObjs (or null).
	private readonly List<KeyValuePair<string, Action>> _uncommitted = new List<KeyValuePair<string, Action>>();

	private SaveData Data
	{
		get
		{
			SaveData saveData = Singleton<ApplicationManager>.instance.SaveData;
			if (saveData.perLevelSaveDataDictionary == null)
			{
				saveData.perLevelSaveDataDictionary = new Dictionary<string, PerLevelSaveData>();
			}
			return saveData;
		}
	}

	private void OnEnable()
	{
		PlayerController.OnPlayerRespawn += UndoUncommitted;
	}

	private void OnDisable()
	{
		PlayerController.OnPlayerRespawn -= UndoUncommitted;
	}

	/// <summary>
	/// Called by LevelManager once the level and this scene are loaded: the GameManager gets the
	/// saved counters, the level its used objects, and the player goes to "Spawner"+spawner, or for
	/// -1 where the save says.
	/// </summary>
	internal void RestoreGame(string levelName, int spawner)
	{
		GameManager gm = Singleton<GameManager>.instance;
		SaveData saveData = Data;
		_levelName = levelName;
		gm.deathCounter = saveData.deathCount;
		gm.playTime = saveData.playTime;
		gm.TorchesLitCount = saveData.torchesLit;
		gm.DvdsCollected = saveData.collectibleCount;
		gm.NotesShown = saveData.notesShown;
		gm.logoShown = saveData.logoShown;
		gm.LastCheckpoint = saveData.lastCheckpoint;
		gm.CurrentLives = saveData.currentLives;
		gm.InfiniteLife = saveData.infiniteLives;
		gm.TemporaryInfiniteLife = saveData.temporaryInfiniteLives;
		gm.HideAdds = saveData.hideAdds;
		gm.SetPlayerPupLevel(saveData.powerUpLevel);

		PerLevelSaveData saved;
		bool known = saveData.perLevelSaveDataDictionary.TryGetValue(levelName, out saved);
		_level = saved.Copy();
		_uncommitted.Clear();
		RestoreObjects();

		Vector3 pos;
		GameObject spawnerObj = GameObject.Find("Spawner" + spawner);
		if (spawner < 0 && known)
		{
			QuickRespawnerData respawner = saved.lastQuickRespawner;
			if (respawner.currentRespawnPos.x == 0f && respawner.currentRespawnPos.y == 0f)
			{
				respawner = new QuickRespawnerData(saved.currCameraState, saved.playerPosition, levelName, 1f, spawner);
			}
			pos = respawner.currentRespawnPos;
			gm.currQuickRespawnerData = respawner;
			gm.CameraController.cameraStateData = respawner.cameraState;
			Transform player = gm.PlayerController.transform;
			player.localScale = player.localScale.WithX(respawner.playerFacingDirection == 0f ? -1f : respawner.playerFacingDirection);
		}
		else
		{
			// Without the spawner the player stays at the scene's "Pspawn" (GameManager's default).
			pos = spawnerObj != null ? spawnerObj.transform.position : (Vector3)gm.currQuickRespawnerData.currentRespawnPos;
			gm.currQuickRespawnerData = new QuickRespawnerData(default(CameraStateData), pos, levelName, 1f, spawner);
		}
		gm.SetPlayerPosition(pos);
		gm.CenterCamera(pos);
		SaveCommitedObjs(true);
	}

	private void RestoreObjects()
	{
		foreach (C2Object obj in FindObjectsOfType<C2Object>())
		{
			if (!IsSaved("obj" + obj.Uid))
			{
				continue;
			}
			AutoSaveTriggerScript autoSave = obj.GetComponent<AutoSaveTriggerScript>();
			CollectibleScript collectible = obj.GetComponent<CollectibleScript>();
			TorchBehaviour torch = obj.GetComponent<TorchBehaviour>();
			NoteBehaviour note = obj.GetComponent<NoteBehaviour>();
			PupBaseBehaviour pup = obj.GetComponent<PupBaseBehaviour>();
			if (autoSave != null)
			{
				autoSave.used = true;
			}
			if (collectible != null)
			{
				collectible.SetCollected(true);
			}
			if (torch != null)
			{
				torch.SetLit();
			}
			if (note != null)
			{
				note.read = true;
			}
			if (pup != null)
			{
				pup.PickedUp(false);
			}
			if (obj.CompareTag("SolidTileBreakable") || (autoSave != null && autoSave.isDisposble))
			{
				Destroy(obj.gameObject);
			}
		}
		foreach (JumpBehaviour jump in FindObjectsOfType<JumpBehaviour>())
		{
			if (!jump.active && IsSaved("jump" + jump.jumpId))
			{
				jump.Activate();
			}
		}
		foreach (DoorLockedBaseBehaviour door in FindObjectsOfType<DoorLockedBaseBehaviour>())
		{
			if (IsSaved("door" + door.doorId))
			{
				door.OpenDoor(false);
			}
		}
		foreach (DoorSwitch doorSwitch in FindObjectsOfType<DoorSwitch>())
		{
			if (IsSaved("door" + doorSwitch.doorId))
			{
				doorSwitch.UnlockDoor(false);
			}
		}
	}

	private bool IsSaved(string key)
	{
		return _level.savedObjs.Contains(key);
	}

	/// <summary>
	/// Records a used level object (by the uid of its C2Object) until the next commit.
	/// </summary>
	internal void PseudoSave(Component levelObject, Action undo)
	{
		Record("obj" + levelObject.GetComponent<C2Object>().Uid, undo);
	}

	private void Record(string key, Action undo)
	{
		if (key != null && !_level.savedObjs.Contains(key))
		{
			_level.savedObjs.Add(key);
		}
		if (undo != null)
		{
			_uncommitted.Add(new KeyValuePair<string, Action>(key, undo));
		}
	}

	public void PseudoSaveSolidTile(int uid)
	{
		Record("obj" + uid, null);
	}

	public void PseudoSaveJumpBubble(int jumpId)
	{
		Record("jump" + jumpId, null);
	}

	public void PseudoSaveAutoSave(int uid)
	{
		Record("obj" + uid, null);
	}

	/// <summary>
	/// On every respawn: DVDs taken and doors opened since the last commit go back.
	/// </summary>
	private void UndoUncommitted()
	{
		for (int i = _uncommitted.Count - 1; i >= 0; i--)
		{
			if (_uncommitted[i].Key != null)
			{
				_level.savedObjs.Remove(_uncommitted[i].Key);
			}
			_uncommitted[i].Value();
		}
		_uncommitted.Clear();
	}

	/// <summary>
	/// Commits the level state and the GameManager's counters into ApplicationManager's SaveData;
	/// writes the save file too when _hackInstantSave (else the next save writes it).
	/// </summary>
	public void SaveCommitedObjs(bool _hackInstantSave)
	{
		if (_levelName == null)
		{
			return;
		}
		GameManager gm = Singleton<GameManager>.instance;
		SaveData saveData = Data;
		saveData.deathCount = gm.deathCounter;
		saveData.torchesLit = (ushort)gm.TorchesLitCount;
		saveData.playTime = gm.playTime;
		saveData.currLevel = _levelName;
		saveData.powerUpLevel = (int)gm.PlayerController.PupLevel;
		saveData.collectibleCount = gm.DvdsCollected;
		saveData.notesShown = gm.NotesShown;
		saveData.logoShown = gm.logoShown;
		saveData.lastCheckpoint = gm.LastCheckpoint;
		_level.playerPosition = gm.PlayerController.transform.position;
		_level.currCameraState = gm.CameraController.cameraStateData;
		_level.lastQuickRespawner = gm.currQuickRespawnerData;
		saveData.perLevelSaveDataDictionary[_levelName] = _level.Copy();
		_uncommitted.Clear();
		Singleton<ApplicationManager>.instance.UpdateLivesValue();
		if (_hackInstantSave && !gm.InSaveBlocker)
		{
			Singleton<PlatformManager>.instance.PlatformSaveLoad.Save(saveData, null);
		}
	}

	public void SaveGame(bool showIndicator)
	{
		if (showIndicator)
		{
			Singleton<GameManager>.instance.UIManager.ShowSaveIndicator();
		}
		SaveCommitedObjs(true);
	}

	/// <summary>
	/// Last save of a finished game; nothing saves after it.
	/// </summary>
	public void FinalSave()
	{
		SaveGame(false);
		Singleton<GameManager>.instance.InSaveBlocker = true;
	}

	public void OpenLockedDoor(int doorId, ref DoorSwitch doorSwitch)
	{
		doorSwitch.UnlockDoor(true);
		OpenDoors(doorId);
	}

	/// <summary>
	/// Switches must be touched in their order; a wrong one relocks the door's switches.
	/// </summary>
	public void OpenSequentialDoor(int doorId, ref DoorSeqSwitch doorSeqSwitch)
	{
		int total = 0;
		int unlocked = 0;
		foreach (DoorSeqSwitch seqSwitch in FindObjectsOfType<DoorSeqSwitch>())
		{
			if (seqSwitch.doorId == doorId)
			{
				total++;
				unlocked += seqSwitch.locked ? 0 : 1;
			}
		}
		if (doorSeqSwitch.order != unlocked)
		{
			LockTimedDoorSwitches(doorId);
			return;
		}
		bool last = unlocked + 1 == total;
		doorSeqSwitch.UnlockDoor(last);
		if (last)
		{
			OpenDoors(doorId);
		}
	}

	private static IEnumerable<DoorLockedBaseBehaviour> Doors(int doorId)
	{
		foreach (DoorLockedBaseBehaviour door in FindObjectsOfType<DoorLockedBaseBehaviour>())
		{
			if (door.doorId == doorId)
			{
				yield return door;
			}
		}
	}

	private void OpenDoors(int doorId)
	{
		foreach (DoorLockedBaseBehaviour door in Doors(doorId))
		{
			door.OpenDoor(false);
		}
		Record("door" + doorId, delegate { CloseDoors(doorId); });
	}

	private void CloseDoors(int doorId)
	{
		foreach (DoorLockedBaseBehaviour door in Doors(doorId))
		{
			door.ResetDoor();
		}
		LockTimedDoorSwitches(doorId);
	}

	/// <summary>
	/// A locked timed switch opens its timed doors for their timeOpen.
	/// </summary>
	public void OpenTimedDoor(int doorId, ref DoorTimedSwitch doorTimedSwitch)
	{
		if (!doorTimedSwitch.locked)
		{
			return;
		}
		doorTimedSwitch.UnlockDoor();
		foreach (DoorLockedBaseBehaviour door in Doors(doorId))
		{
			DoorTimedBehaviour timedDoor = door as DoorTimedBehaviour;
			if (timedDoor != null)
			{
				timedDoor.isLocked = false;
				timedDoor._Open(false, true);
			}
		}
		Record(null, delegate { CloseDoors(doorId); });
	}

	/// <summary>
	/// Relocks the switches and the doors of doorId.
	/// </summary>
	public void LockTimedDoorSwitches(int doorId)
	{
		foreach (DoorSwitch doorSwitch in FindObjectsOfType<DoorSwitch>())
		{
			if (doorSwitch.doorId == doorId)
			{
				doorSwitch.Lock();
			}
		}
		foreach (DoorLockedBaseBehaviour door in Doors(doorId))
		{
			door.isLocked = true;
		}
	}

	public void ActivateNearbyZombies(Vector3 position, AudioClip clip)
	{
		bool woke = false;
		foreach (ZombieBehaviour zombie in ZombieBehaviour.Zombies)
		{
			if (!zombie.awake && zombie.gameObject.activeInHierarchy && Vector3.Distance(zombie.transform.position, position) < ZombieWakeRadius)
			{
				zombie.awake = true;
				woke = true;
			}
		}
		if (woke && clip != null)
		{
			Singleton<SoundManager>.instance.PlayAndDestroy(clip);
		}
	}

	public void ResetZombies()
	{
		foreach (ZombieBehaviour zombie in ZombieBehaviour.Zombies)
		{
			zombie.ResetZombie();
		}
	}

	/// <summary>
	/// Zombies and automatic fireballs go back to where they started.
	/// </summary>
	public void ResetZombiesPosition()
	{
		foreach (ZombieBehaviour zombie in ZombieBehaviour.Zombies)
		{
			zombie.ResetPosition();
		}
		foreach (AutoFireballBehaviour fireball in FindObjectsOfType<AutoFireballBehaviour>())
		{
			fireball.Reset();
		}
	}

	/// <summary>
	/// Removes the zombies that are chasing the player.
	/// </summary>
	public void WipeZombies()
	{
		foreach (ZombieBehaviour zombie in ZombieBehaviour.Zombies.ToArray())
		{
			if (zombie.awake)
			{
				Destroy(zombie.gameObject);
			}
		}
	}

	/// <summary>
	/// unpauseAll wakes every automatic fireball; otherwise each stops where the player is and
	/// goes away.
	/// </summary>
	public void SetAutofireballState(bool unpauseAll, AudioClip clip)
	{
		foreach (AutoFireballBehaviour fireball in FindObjectsOfType<AutoFireballBehaviour>())
		{
			if (unpauseAll)
			{
				fireball.canChasePlayer = true;
			}
			else
			{
				fireball.Stop();
			}
		}
		if (unpauseAll && clip != null)
		{
			Singleton<SoundManager>.instance.PlayAndDestroy(clip);
		}
	}

	/// <summary>
	/// Switches on the (inactive) fire tiles that share the activator's id.
	/// </summary>
	public void ActivateFireTiles(int id)
	{
		foreach (FireballTileId tile in Resources.FindObjectsOfTypeAll<FireballTileId>())
		{
			if (tile.id == id && !tile.CompareTag("FireballTileActivator"))
			{
				tile.gameObject.SetActive(true);
			}
		}
	}
}
