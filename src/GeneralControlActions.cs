/*
 * InControl action set with eight named player actions. The constructor only creates them;
 * bindings are added by the owner, as ApplicationManager.SetupInput does.
 */
using InControl;

public class GeneralControlActions : PlayerActionSet {

	public PlayerAction Left;

	public PlayerAction Right;

	public PlayerAction Up;

	public PlayerAction Down;

	public PlayerAction Confirm;

	public PlayerAction Cancel;

	public PlayerAction Pause;

	public PlayerAction Any;

	public GeneralControlActions() {
		Left = CreatePlayerAction("Left button");
		Right = CreatePlayerAction("Right button");
		Pause = CreatePlayerAction("Pause menu");
		Up = CreatePlayerAction("Cycle up");
		Down = CreatePlayerAction("Cycle down");
		Confirm = CreatePlayerAction("Confirm");
		Cancel = CreatePlayerAction("Cancel");
		Any = CreatePlayerAction("Any key");
	}
}
