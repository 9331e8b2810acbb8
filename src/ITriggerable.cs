using UnityEngine;

/// <summary>
/// Level objects that react when the player's collider enters them.
/// </summary>
public interface ITriggerable
{
	void OnTrigger(Collider2D playerCollider);
}
