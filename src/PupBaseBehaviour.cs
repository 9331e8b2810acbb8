using UnityEngine;

/// <summary>
/// A power-up item; the player applies pup_type, this hides it and remembers it was taken.
/// </summary>
public class PupBaseBehaviour : MonoBehaviour
{
	public PUP_TYPE pup_type;

	public bool picked;

	public void PickedUp(bool pseudoSave)
	{
		picked = true;
		gameObject.SetActive(false);
		if (pseudoSave)
		{
			Singleton<InteractionsManager>.instance.PseudoSave(this, null);
		}
	}
}
