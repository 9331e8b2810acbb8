using System.Collections;
using UnityEngine;

/// <summary>
/// A note: the player's first touch shows its text for a while; read once, counted and saved.
/// </summary>
public class NoteBehaviour : MonoBehaviour, ITriggerable
{
	public bool read;

	[SerializeField]
	private GameObject noteText;

	[SerializeField]
	private float textSeconds = 3f;

	public void OnTrigger(Collider2D playerCollider)
	{
		if (read)
		{
			return;
		}
		read = true;
		StartCoroutine(ShowText());
		Singleton<GameManager>.instance.NotesShown++;
		Singleton<InteractionsManager>.instance.PseudoSave(this, null);
	}

	private IEnumerator ShowText()
	{
		noteText.SetActive(true);
		yield return new WaitForSeconds(textSeconds);
		noteText.SetActive(false);
	}
}
