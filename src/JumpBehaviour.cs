using UnityEngine;

/// <summary>
/// Jumper (tag Jump or JumpDestroy). As a jump bubble it starts inactive (no trigger) until its
/// JumpMoveActivator is touched.
/// </summary>
public class JumpBehaviour : MonoBehaviour
{
	public int jumpId;

	public bool active = true;

	private Collider2D _collider;

	private Animator _animator;

	void Awake()
	{
		_collider = GetComponent<Collider2D>();
		_animator = GetComponent<Animator>();
		_collider.enabled = active;
	}

	public void Activate()
	{
		active = true;
		_collider.enabled = true;
		if (_animator != null)
		{
			_animator.SetBool("Active", true);
		}
	}

	public void DoJumpAnimation()
	{
		if (_animator != null)
		{
			_animator.SetTrigger("Jump");
		}
	}
}
