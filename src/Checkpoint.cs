using UnityEngine;

/// <summary>
/// Progress checkpoint: reports its id to the GameManager when the player crosses it.
/// </summary>
public class Checkpoint : MonoBehaviour, ITriggerable
{
	public ushort checkpointId;

	public void OnTrigger(Collider2D playerCollider)
	{
		Singleton<GameManager>.instance.OnCheckpoint(checkpointId);
	}
}
