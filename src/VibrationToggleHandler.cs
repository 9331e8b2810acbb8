/*
 * Mirrors the touch vibration setting in the toggle on this object. It swaps the image sprite, and
 * switching on gives a heavy vibration.
 */
using UnityEngine;
using UnityEngine.UI;

public class VibrationToggleHandler : MonoBehaviour
{
    private Toggle _toggle;
    private Image _image;
    [SerializeField]
    private Sprite onImage = null;
    [SerializeField]
    private Sprite offImage = null;

    private void Start()
    {
        _image = GetComponent<Image>();
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener((a) => OnChangeValue());
    }

    private void OnEnable()
    {
        // Components are fetched here as well because OnEnable runs before Start, so the fields
        // would still be empty on the first enable.
        _toggle = GetComponent<Toggle>();
        _toggle.isOn = GameSettings.TouchVibration;

        _image = GetComponent<Image>();
        _image.sprite = _toggle.isOn ? onImage : offImage;
    }

    private void OnChangeValue()
    {
        GameSettings.TouchVibration = _toggle.isOn;
        if (_toggle.isOn)
        {
            Vibration.VibrateHeavy();
            _image.sprite = onImage;
        }
        else
        {
            _image.sprite = offImage;
        }
    }
}
