using UnityEngine;

/// <summary>
/// Unlocked door (tag DoorUnlocked): opens, and lets the player through, when bumped into.
/// </summary>
public class DoorBehaviour : MonoBehaviour
{
	public bool isClosed = true;

	public void Open(bool playSound)
	{
		isClosed = false;
		if (playSound)
		{
			Singleton<GameManager>.instance.PlayDoorOpenAudio();
		}
		gameObject.SetActive(false);
	}
}
