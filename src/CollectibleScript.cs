using System;
using UnityEngine;

/// <summary>
/// A DVD. Collecting counts it and pseudo-saves it; a death before the next commit puts it back.
/// </summary>
public class CollectibleScript : MonoBehaviour
{
	public static event Action OnCollected;

	public bool Collected { get; private set; }

	public void Collect()
	{
		if (Collected)
		{
			return;
		}
		SetCollected(true);
		Singleton<GameManager>.instance.DvdsCollected++;
		Singleton<InteractionsManager>.instance.PseudoSave(this, Uncollect);
		if (OnCollected != null)
		{
			OnCollected();
		}
	}

	internal void SetCollected(bool collected)
	{
		Collected = collected;
		gameObject.SetActive(!collected);
	}

	private void Uncollect()
	{
		SetCollected(false);
		Singleton<GameManager>.instance.DvdsCollected--;
	}
}
