/*
 * Moves a fireball toward the player with SmoothDamp, but only while it is within 6 units. Stop
 * fixes the target at the player's current position, ends chasing once the fireball arrives, and
 * destroys the object after 10 seconds. Reset returns it to its start position and start state.
 */
using DG.Tweening;
using UnityEngine;

public class AutoFireballBehaviour : MonoBehaviour {
	private Transform playerTrf;
	public bool startsPaused;
	public bool canChasePlayer;
	public float smoothDampTime = 0.2f;

	private Transform _transform;
	private Vector3 _smoothDampVelocity;
	private Vector3 _initialPosition;
	private float _initialDampTime;
	private Vector3 deltaMovement;
	private Vector3 lastFramePos;
	private bool _stoping;
	private Vector3 _positionToStop;
	private Vector3 _target;

	/// <summary>
	/// Keeps the inspector damp time so it can be restored after a stop.
	/// </summary>
	void Awake() {
		_initialDampTime = smoothDampTime;
	}

	void OnEnable() {
		_transform = transform;
		playerTrf = Singleton<GameManager>.instance.PlayerController.transform;
		_initialPosition = transform.position;
		canChasePlayer = !startsPaused;
		lastFramePos = _transform.position;
	}

	void Update() {
		if (canChasePlayer) {
			if (!playerTrf)
				return;
			if (!_stoping)
				_target = playerTrf.position;
			else
				_target = _positionToStop;
			if (Vector3.Distance(_transform.position, playerTrf.position) < 6f) {
				_transform.position = Vector3.SmoothDamp(_transform.position, _target, ref _smoothDampVelocity, smoothDampTime);
				deltaMovement = (_transform.position - lastFramePos);
				lastFramePos = _transform.position;
				// Within 0.6 of the stop point, chasing ends, any tween with the id "lerpTween" is
				// completed and killed, and the damp time is restored.
				if (_stoping && Utils.AlmostEqualV3(_transform.position, _positionToStop, 0.6f)) {
					canChasePlayer = false;
					DOTween.Kill("lerpTween", true);
					smoothDampTime = _initialDampTime;
					_stoping = false;
				}
			}
		}
	}

	public void Reset() {
		_transform.position = _initialPosition;
		_smoothDampVelocity = Vector3.zero;
		canChasePlayer = !startsPaused;
		_stoping = false;
	}

	private void _Stop(float val) {
		smoothDampTime = val;
	}

	internal void Stop() {
		_stoping = true;
		_positionToStop = playerTrf.position;
		Destroy(gameObject, 10f);
	}
}
