/*
 * Moves a locked door open with a DOTween tween, keeps it open for timeOpen seconds (or closes it
 * at once), then tweens it shut and calls LockTimedDoorSwitches for its doorId. _Open starts the
 * open tween and a looping timer sound. FinishedOpening schedules Close through Invoke, and
 * CloseTween and FinishedClosing handle the return trip and stop the sound. The _isOpening and
 * _isClosing flags stop a tween of either kind from restarting. While either flag is set,
 * FixedUpdate records per-step movement. If the door closes on the player, the trigger handler
 * moves the player just outside the door.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using MovementEffects;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DoorTimedBehaviour : DoorLockedBaseBehaviour
{
	/// <summary>
	/// Seconds the door stays fully open before Close is invoked. It does not apply when _Open is
	/// called with noWaitToClose.
	/// </summary>
	public float timeOpen;

	public AudioClip doorTimerSfx;

	/// <summary>
	/// Looping timer sound started by _Open. It is kept so it can be stopped before a new loop
	/// starts and when the door finishes closing.
	/// </summary>
	private EffectSoundSource timerSfxSrc;

	private bool _isOpening;

	private bool _isClosing;

	private bool _canOpen = true;

	public Ease openEaseType = Ease.OutQuart;

	public Ease closeEaseType = Ease.InQuart;

	public Vector3 lastFramePos;

	public Vector3 deltaMove;

	public bool printDeltaMove;

	[SerializeField]
	[Header("Fix horizontally, if door is vertical.")]
	private bool _hackedFixPositionHorizontally;

	[SerializeField]
	private HackedFixPosition _hackedFixPosition;

	[SerializeField]
	private float _hackedHalfDoor;

	public GameObject TestTarget;

	private BoxCollider2D _gizmoCollider;

	internal override void OnEnable()
	{
		base.OnEnable();
		// This overwrites the serialized value. A door whose tween runs mostly along y, such as
		// tweenOrientation (0, 1), gets true, so the player is moved sideways out of it.
		_hackedFixPositionHorizontally = Mathf.Abs(tweenOrientation.y) > Mathf.Abs(tweenOrientation.x);
		// Half the door's size along the push axis, taken from the world-space collider bounds.
		_hackedHalfDoor = ((!_hackedFixPositionHorizontally) ? _collider.bounds.extents.y : _collider.bounds.extents.x);
	}

	public void _Open(bool noWaitToClose, bool playSound)
	{
		if (!_canOpen || isLocked)
		{
			return;
		}
		if (!_isOpening)
		{
			// Drops a pending Close and any running close tween, so the door turns straight back
			// toward _endPos.
			CancelInvoke();
			_transform.DOKill(false);
			_transform.DOMove(_endPos, tweenDuration, false).SetEase(openEaseType).OnComplete(delegate
			{
				FinishedOpening(noWaitToClose);
			}).SetUpdate(UpdateType.Normal);
			_isOpening = true;
			_isClosing = false;
		}
		if (playSound)
		{
			if (timerSfxSrc != null)
			{
				Singleton<SoundManager>.instance.StopSound(timerSfxSrc);
			}
			timerSfxSrc = Singleton<SoundManager>.instance.PlayAndLoop(doorTimerSfx, 1f);
		}
	}

	private void FinishedOpening(bool noWaitToClose)
	{
		_isOpen = true;
		_isOpening = false;
		CancelInvoke();
		if (noWaitToClose)
		{
			Close();
		}
		else
		{
			// Invoke finds the method by name, so the private Close method must keep exactly this
			// name.
			Invoke("Close", timeOpen);
		}
		ZeroDelta();
	}

	protected override IEnumerator<float> CloseDoorCoroutine()
	{
		_isOpen = true;
		// Checks every 0.2 seconds. The door does not close while the player stays inside its
		// bounds.
		while (_isPlayerInBounds)
		{
			yield return Timing.WaitForSeconds(0.2f);
		}
		CloseTween();
	}

	protected void CloseTween()
	{
		// A close tween runs only from the open state. A second call made while the door is
		// closing is ignored.
		if (!_isOpen || _isClosing)
		{
			return;
		}
		_isClosing = true;
		_transform.DOMove(_initalPos, tweenDuration, false).SetEase(closeEaseType).OnComplete(delegate
		{
			FinishedClosing();
		}).SetUpdate(UpdateType.Normal);
	}

	private void Close()
	{
		CloseTween();
	}

	private void FinishedClosing()
	{
		if (timerSfxSrc != null)
		{
			Singleton<SoundManager>.instance.StopSound(timerSfxSrc);
		}
		timerSfxSrc = null;
		_isOpen = false;
		_canOpen = true;
		_isClosing = false;
		_isOpening = false;
		// This runs only after the close tween completes, once the door is back at _initalPos.
		Singleton<InteractionsManager>.instance.LockTimedDoorSwitches(doorId);
		ZeroDelta();
	}

	private void OnDisable()
	{
		CancelInvoke();
	}

	public override void ResetDoor()
	{
		if (timerSfxSrc != null)
		{
			Singleton<SoundManager>.instance.StopSound(timerSfxSrc);
		}
		CancelInvoke();
		_isClosing = false;
		_isOpening = false;
		_transform.DOKill(false);
		// Snaps the door back without a close tween, so FinishedClosing and its switch call do not
		// run.
		_transform.position = _initalPos;
		ZeroDelta();
	}

	public void FixedUpdate()
	{
		if (_isOpening || _isClosing)
		{
			// Example: a door that moved from y 2.0 to 2.1 since the previous physics step gives
			// deltaMove (0, 0.1, 0).
			deltaMove = _transform.position - lastFramePos;
			lastFramePos = _transform.position;
		}
	}

	private void ZeroDelta()
	{
		deltaMove = Vector3.zero;
		lastFramePos = _transform.position;
	}

	public void OnTriggerEnter2D(Collider2D col)
	{
		if (_hackedFixPosition == HackedFixPosition.None)
		{
			return;
		}
		if (_isClosing && _isPlayerInBounds && col.CompareTag("Player"))
		{
			PlayerController playerController = Singleton<GameManager>.instance.PlayerController;
			Vector3 offset = CalcExpelOffset(playerController.transform, _hackedFixPositionHorizontally ? playerController.HackWorldPlayerHalfWidth : playerController.HackWorldPlayerHalfHeight);
			playerController.HackFixPosition(offset);
		}
	}

	private Vector3 CalcExpelOffset(Transform player, float playerHalf)
	{
		Vector3 localPos = _transform.InverseTransformPoint(player.position);
		// Door half plus player half plus a 0.01 margin. For example, 0.5 + 0.3 + 0.01 = 0.81, so
		// the two shapes stop overlapping.
		float distance = _hackedHalfDoor + playerHalf + 0.01f;
		if (_hackedFixPositionHorizontally)
		{
			// RightOrUp puts the player at +distance and LeftOrDown at -distance. The other local
			// coordinate is left unchanged.
			bool toRight = ((_hackedFixPosition != HackedFixPosition.None) ? (_hackedFixPosition == HackedFixPosition.RightOrUp) : (localPos.x > 0f));
			localPos.x = (toRight ? distance : -distance);
		}
		else
		{
			bool toUp = ((_hackedFixPosition != HackedFixPosition.None) ? (_hackedFixPosition == HackedFixPosition.RightOrUp) : (localPos.y > 0f));
			localPos.y = (toUp ? distance : -distance);
		}
		Vector3 targetPos = _transform.TransformPoint(localPos);
		// Returns a world-space displacement from the player's current position, not a target
		// point.
		return targetPos - player.position;
	}

	[Conditional("UNITY_EDITOR")]
	private void OnDrawGizmos()
	{
		_gizmoCollider = _gizmoCollider ?? GetComponent<BoxCollider2D>();
		Gizmos.DrawCube(transform.position, _gizmoCollider.bounds.size);
		if (_hackedFixPosition == HackedFixPosition.None)
		{
			return;
		}
		Gizmos.color = Color.red;
		if (Mathf.Abs(tweenOrientation.y) > Mathf.Abs(tweenOrientation.x))
		{
			Gizmos.DrawLine(transform.position - Vector3.up, transform.position + Vector3.up);
			if (_hackedFixPosition == HackedFixPosition.LeftOrDown)
			{
				Gizmos.color = Color.green;
				Debug.DrawRay(transform.position, Vector3.left, Color.cyan);
			}
			else if (_hackedFixPosition == HackedFixPosition.RightOrUp)
			{
				Gizmos.color = Color.green;
				Debug.DrawRay(transform.position, Vector3.right, Color.cyan);
			}
		}
		else
		{
			Gizmos.DrawLine(transform.position - Vector3.right, transform.position + Vector3.right);
			if (_hackedFixPosition == HackedFixPosition.LeftOrDown)
			{
				Debug.DrawRay(transform.position, Vector3.down, Color.cyan);
			}
			else if (_hackedFixPosition == HackedFixPosition.RightOrUp)
			{
				Debug.DrawRay(transform.position, Vector3.up, Color.cyan);
			}
		}
	}
}
