/*
 * UnlockDoor always passes false for playSound to the base. Lock restores initialSprite and sets
 * locked.
 */
using DG.Tweening;
using UnityEngine;

public class DoorTimedSwitch : DoorSwitch
{
	private void Start()
	{
	}

	public override void UnlockDoor(bool playSound = false)
	{
		base.UnlockDoor(false);
	}

	public void Lock()
	{
		_spriteRenderer.sprite = initialSprite;
		locked = true;
	}

	private void EndFlash()
	{
		_spriteRenderer.material.SetFloat("_FlashAmount", 0f);
	}
}
