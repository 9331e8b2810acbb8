using System.Collections.Generic;
using DG.Tweening;
using Prime31;
using UnityEngine;

/// <summary>
/// Zombie (tag Zombie, with a CharacterController2D): sleeps until InteractionsManager wakes it, then
/// walks toward the player under gravity. Killed by a punch, back on the player's respawn.
/// </summary>
public class ZombieBehaviour : MonoBehaviour
{
	internal static readonly List<ZombieBehaviour> Zombies = new List<ZombieBehaviour>();

	public float walkSpeed = 1.5f;

	public float gravity = -25f;

	public bool awake;

	[HideInInspector]
	public Vector3 _velocity;

	private CharacterController2D _controller;

	private Collider2D _collider;

	private Vector3 _initialPos;

	void Awake()
	{
		_controller = GetComponent<CharacterController2D>();
		_collider = GetComponent<Collider2D>();
		_initialPos = transform.position;
		Zombies.Add(this);
	}

	void OnDestroy()
	{
		Zombies.Remove(this);
	}

	void Update()
	{
		GameManager gm = Singleton<GameManager>.instance;
		if (!awake || gm == null || gm.paused)
		{
			return;
		}
		float dir = Mathf.Sign(gm.PlayerController.transform.position.x - transform.position.x);
		_velocity.x = dir * walkSpeed;
		_velocity.y = (_controller.isGrounded ? 0f : _velocity.y) + gravity * Time.deltaTime;
		_controller.move(_velocity * Time.deltaTime);
		_velocity = _controller.velocity;
		transform.localScale = transform.localScale.WithX(dir);
	}

	/// <summary>
	/// Knocked away along dir, then gone until ResetZombie.
	/// </summary>
	public void ZombieDies(Vector3 dir)
	{
		awake = false;
		_velocity = Vector3.zero;
		_collider.enabled = false;
		transform.DOMove(transform.position + dir.normalized * 2f, 0.3f, false).OnComplete(delegate
		{
			gameObject.SetActive(false);
		});
	}

	internal void ResetPosition()
	{
		transform.DOKill(false);
		transform.position = _initialPos;
		_velocity = Vector3.zero;
	}

	internal void ResetZombie()
	{
		awake = false;
		_collider.enabled = true;
		gameObject.SetActive(true);
	}
}
