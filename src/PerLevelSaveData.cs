using System;
using System.Collections.Generic;

[Serializable]
public struct CameraStateData
{
	public bool haltX;
	public bool haltY;
	public float fixedXPos;
	public float fixedYPos;
}

[Serializable]
public struct PerLevelSaveData
{
	public SerializableV2 playerPosition;
	public CameraStateData currCameraState;
	public QuickRespawnerData lastQuickRespawner;
	// Keys of the level objects already used: "obj"+C2Object uid, "jump"+jumpId, "door"+doorId.
	public List<string> savedObjs;

	public PerLevelSaveData Copy()
	{
		PerLevelSaveData copy = this;
		copy.savedObjs = savedObjs == null ? new List<string>() : new List<string>(savedObjs);
		return copy;
	}
}
