/*
 * Transform extension methods for tag checks; a moving one-way tile also counts as one-way.
 */
using UnityEngine;

public static class TagUtils
{
	public static bool Is1wayTile(this Transform trans)
	{
        return trans.CompareTag("1wayTile") || trans.CompareTag("1wayTileMoving");
	}
    public static bool Is1wayTileMoving(this Transform trans)
    {
        return trans.CompareTag("1wayTileMoving");
    }
}
