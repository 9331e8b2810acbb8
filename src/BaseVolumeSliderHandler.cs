using UnityEngine;
using UnityEngine.UI;

public class BaseVolumeSliderHandler : MonoBehaviour
{
	public Slider mainSlider;

	public float volume;

	// Listens from Start, so the value set in Awake from the settings is not written back.
	protected virtual void Start()
	{
		mainSlider.onValueChanged.AddListener(value => ValueChangeCheck());
	}

	public virtual void ValueChangeCheck()
	{
		volume = mainSlider.value;
	}
}
