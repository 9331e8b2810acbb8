using UnityEngine;

/// <summary>
/// Tractor ray strength read by the player: 25 holds, above lifts, below pulls down.
/// </summary>
public class TractorRayData : MonoBehaviour
{
	public float speed = 75f;
}
