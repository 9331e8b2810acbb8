using System;
using UnityEngine;

/// <summary>
/// Trigger collider on the player's first child; passes its trigger entries on while enabled.
/// </summary>
public class PlayerHitbox : MonoBehaviour
{
	public event Action<Collider2D> onTriggerEnterEvent;

	void OnTriggerEnter2D(Collider2D col)
	{
		if (enabled && onTriggerEnterEvent != null)
		{
			onTriggerEnterEvent(col);
		}
	}
}
