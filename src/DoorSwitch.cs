using UnityEngine;

/// <summary>
/// Switch of the locked door with the same doorId; touching it while locked opens the door.
/// </summary>
public class DoorSwitch : MonoBehaviour
{
	public int doorId;

	public bool locked = true;

	public Sprite initialSprite;

	public Sprite unlockedSprite;

	protected SpriteRenderer _spriteRenderer;

	void Awake()
	{
		_spriteRenderer = GetComponent<SpriteRenderer>();
		if (initialSprite == null)
		{
			initialSprite = _spriteRenderer.sprite;
		}
	}

	public virtual void UnlockDoor(bool playSound = false)
	{
		locked = false;
		_spriteRenderer.sprite = unlockedSprite;
		_spriteRenderer.material.SetFloat("_FlashAmount", 1f);
		Invoke("EndFlash", 0.1f);
		if (playSound)
		{
			Singleton<GameManager>.instance.PlayDoorOpenAudio();
		}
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
