/*
 * Starts the slider at the stored music volume and stores volume back after each base change
 * check.
 */
using UnityEngine.Events;

public class MusicVolumeSliderHandler : BaseVolumeSliderHandler
{
    void Awake()
    {
        mainSlider.value = GameSettings.InternalMusicVolume;
    }

    public override void ValueChangeCheck()
    {
        base.ValueChangeCheck();
        GameSettings.InternalMusicVolume = volume;
    }
}
