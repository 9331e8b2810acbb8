using InControl;

/// <summary>
/// The player's move actions; PlayerController.UpdatePlayerInputSetup binds them.
/// </summary>
public class PlayerControllerActions : PlayerActionSet
{
	public PlayerAction Left;

	public PlayerAction Right;

	public PlayerControllerActions()
	{
		Left = CreatePlayerAction("Move left");
		Right = CreatePlayerAction("Move right");
	}
}
