/*
 * Mirrors the thumb control setting in a toggle. Enabling loads the stored value, and each change
 * writes it back and swaps the toggle's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThumbControlToggleHandler : MonoBehaviour
{
    public Toggle Toggle;
    [SerializeField]
    private Sprite onImage = null;
    [SerializeField]
    private Sprite offImage = null;

    void Awake()
    {
        Toggle.onValueChanged.AddListener((a) => OnChangeValue());
    }

    private void OnEnable()
    {
        Toggle.isOn = GameSettings.ThumbControl;
    }

    private void OnChangeValue()
    {
        GameSettings.ThumbControl = Toggle.isOn;
        Toggle.image.sprite = Toggle.isOn ? onImage : offImage;
    }
}
