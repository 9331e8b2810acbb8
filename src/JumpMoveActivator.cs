using UnityEngine;

/// <summary>
/// Trigger that activates its jump bubble when the player touches it.
/// </summary>
public class JumpMoveActivator : MonoBehaviour
{
	public JumpBehaviour jump;
}
