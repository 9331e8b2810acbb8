/*
 * Mirrors the Vsync setting in a toggle and swaps the toggle's sprite. Switching on stores 1 and
 * switching off stores 0, and any stored value above 0 shows as on.
 */
using UnityEngine;
using UnityEngine.UI;

public class VsyncToggleHandler : MonoBehaviour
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
        Toggle.isOn = GameSettings.Vsync > 0;
    }

    private void OnChangeValue()
    {
        GameSettings.Vsync = Toggle.isOn ? 1 : 0;
        Toggle.image.sprite = Toggle.isOn ? onImage : offImage;
    }
}
