using System;
using UnityEngine;

[Serializable]
public class UiMenuData
{
	public UiMenuItem[] MenuItems;
	public UiMenuItem CancelMenuItem;
	public AudioClip menuConfirmClip;
	public AudioClip menuSelectionClip;
}
