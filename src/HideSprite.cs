/*
 * On Awake, removes the object's SpriteRenderer, if it has one.
 */
using UnityEngine;

public class HideSprite : MonoBehaviour
{
	private void Awake()
	{
		SpriteRenderer spriteRenderer;
		if ((bool)(spriteRenderer = GetComponent<SpriteRenderer>()))
		{
			Object.Destroy(spriteRenderer);
		}
	}
}
