/*
 * Starts the slider at the stored effects volume and stores volume back after each base change
 * check.
 */
using UnityEngine.Events;

public class SFXVolumeSliderHandler : BaseVolumeSliderHandler
{
    void Awake()
    {
        mainSlider.value = GameSettings.InternalSfxVolume;
    }

    public override void ValueChangeCheck()
    {
        base.ValueChangeCheck();
        GameSettings.InternalSfxVolume = volume;
    }
}
