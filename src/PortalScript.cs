using UnityEngine;

/// <summary>
/// Sends the player to another level, at one of its spawners.
/// </summary>
public class PortalScript : MonoBehaviour
{
	public AudioClip nextTrack;

	public string destinationLevel;

	public int destinationSpawner = 1;

	public void GotoDestLevel()
	{
		Singleton<LevelManager>.instance.LoadLevel(destinationLevel, false, false, destinationSpawner);
	}
}
