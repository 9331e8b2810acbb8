using UnityEngine;

/// <summary>
/// Lights once when the player's hitbox touches it; counted and saved.
/// </summary>
public class TorchBehaviour : MonoBehaviour
{
	public bool lit;

	public void LightUp()
	{
		if (lit)
		{
			return;
		}
		SetLit();
		Singleton<GameManager>.instance.TorchesLitCount++;
		Singleton<InteractionsManager>.instance.PseudoSave(this, null);
	}

	internal void SetLit()
	{
		lit = true;
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetBool("Lit", true);
		}
	}
}
