using UnityEngine;

/// <summary>
/// Kind of warp the player handles: "dream", "earth", "endimpossible", anything else warps to the entrance.
/// </summary>
public class NecrowarpScript : MonoBehaviour
{
	public string type;
}
