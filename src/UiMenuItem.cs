/*
 * One entry of a navigable menu. It shows an arrow marker that bobs sideways while selected, and
 * turns menu input into changes on whichever slider, toggle, button or carousel is assigned.
 * UpdateItem returns true when it used the input, and UiMenuHandler then plays the confirm sound.
 */
using DG.Tweening;
using UI.InteractionsComponent;
using UnityEngine;
using UnityEngine.UI;

public class UiMenuItem : MonoBehaviour
{
    public RectTransform ArrowRefPos;
    public Slider Slider;
    public Toggle Toggle;
    public Button Button;
    public OneItemCarousel Carousel;

    private void Awake()
    {
        ArrowRefPos.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        ArrowRefPos.gameObject.SetActive(false);
    }

    public void SelectItem()
    {
        // DORestart returns how many tweens it restarted. A result of 0 means no tween exists yet,
        // so a looping 5-unit yoyo is created once and reused afterwards. SetUpdate(true) keeps it
        // moving at a time scale of zero.
        if (ArrowRefPos.DORestart() == 0)
        {
            ArrowRefPos.DOLocalMoveX(ArrowRefPos.localPosition.x + 5, 0.25f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetUpdate(true);
        }

        ArrowRefPos.gameObject.SetActive(true);

    }

    public void DeselectItem()
    {
        ArrowRefPos.gameObject.SetActive(false);
    }

    /// <summary>
    /// Parts are checked in a fixed order and the first match returns, so a slider takes left and
    /// right before a carousel can.
    /// </summary>
    public bool UpdateItem()
    {
        if (Slider)
        {
            if (PressedLeft())
            {
                // Steps by 0.1 per press; Slider clamps the value to its own min and max.
                Slider.value = Slider.value - 0.1f;
                return true;
            }

            if (PressedRight())
            {
                Slider.value = Slider.value + 0.1f;
                return true;
            }
        }

        if (Toggle && Singleton<ApplicationManager>.instance.Input.Confirm.WasPressed)
        {
            Toggle.isOn = !Toggle.isOn;
            return true;
        }

        if (Button && Singleton<ApplicationManager>.instance.Input.Confirm.WasPressed)
        {
            Button.onClick.Invoke();
            return true;
        }

        if (Carousel != null)
        {
            if (PressedLeft())
            {
                Carousel.SelectLeft();
                return true;
            }

            if (PressedRight())
            {
                Carousel.SelectRight();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Clicks the button with the given sound, bypassing the input checks in UpdateItem.
    /// </summary>
    public void ForceExecute(AudioClip confimAudioClip)
    {
        Singleton<SoundManager>.instance.PlayAndDestroy(confimAudioClip);

        Button.onClick.Invoke();
    }

    private bool PressedLeft()
    {
        // Left counts only when it is at least as strong as Up and Down. Ties go to left and
        // right, while UiMenuHandler needs vertical input strictly stronger.
        return Singleton<ApplicationManager>.instance.Input.Left.WasPressed
        && Singleton<ApplicationManager>.instance.Input.Left.Value >= Singleton<ApplicationManager>.instance.Input.Up.Value
        && Singleton<ApplicationManager>.instance.Input.Left.Value >= Singleton<ApplicationManager>.instance.Input.Down.Value;
    }

    private bool PressedRight()
    {
        return Singleton<ApplicationManager>.instance.Input.Right.WasPressed
        && Singleton<ApplicationManager>.instance.Input.Right.Value >= Singleton<ApplicationManager>.instance.Input.Down.Value
        && Singleton<ApplicationManager>.instance.Input.Right.Value >= Singleton<ApplicationManager>.instance.Input.Up.Value;
    }
}
