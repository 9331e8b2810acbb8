using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using UnityEngine;

/// <summary>
/// Door opened through InteractionsManager by its switches (same doorId): it tweens by
/// tweenOrientation to its open position and back.
/// </summary>
public class DoorLockedBaseBehaviour : MonoBehaviour
{
	public int doorId;

	public bool isLocked = true;

	public float tweenDuration = 0.5f;

	[Header("Offset from the closed to the open position")]
	public Vector3 tweenOrientation = Vector3.up;

	protected Transform _transform;

	protected BoxCollider2D _collider;

	protected Vector3 _initalPos;

	protected Vector3 _endPos;

	protected bool _isOpen;

	protected bool _isPlayerInBounds;

	internal virtual void OnEnable()
	{
		if (_transform != null)
		{
			return;
		}
		_transform = transform;
		_collider = GetComponent<BoxCollider2D>();
		_initalPos = _transform.position;
		_endPos = _initalPos + tweenOrientation;
	}

	void LateUpdate()
	{
		// Checked after the tweens move the door, so the next trigger messages see it.
		PlayerController player = Singleton<GameManager>.IsNull() ? null : Singleton<GameManager>.instance.PlayerController;
		_isPlayerInBounds = player != null && _collider.bounds.Intersects(player.BoxCollider.bounds);
	}

	public void OpenDoor(bool playSound)
	{
		isLocked = false;
		_transform.DOKill(false);
		_transform.DOMove(_endPos, tweenDuration, false).OnComplete(delegate
		{
			_isOpen = true;
		});
		if (playSound)
		{
			Singleton<GameManager>.instance.PlayDoorOpenAudio();
		}
	}

	/// <summary>
	/// Locks the door and shuts it once the player is out of its way.
	/// </summary>
	public virtual void ResetDoor()
	{
		isLocked = true;
		Timing.RunCoroutine(CloseDoorCoroutine());
	}

	protected virtual IEnumerator<float> CloseDoorCoroutine()
	{
		while (_isPlayerInBounds)
		{
			yield return Timing.WaitForSeconds(0.2f);
		}
		_transform.DOKill(false);
		_transform.DOMove(_initalPos, tweenDuration, false).OnComplete(delegate
		{
			_isOpen = false;
		});
	}
}
