/// <summary>
/// One of a door's switches that must be touched in order (0, 1, 2...); a wrong one relocks them all.
/// </summary>
public class DoorSeqSwitch : DoorSwitch
{
	public int order;
}
