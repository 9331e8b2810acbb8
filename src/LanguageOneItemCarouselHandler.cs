/*
 * Binds a one-item carousel to the game's language setting. On enable it fills the carousel with
 * the language names, preselects the current language and subscribes, so each carousel change
 * writes the chosen name back as the active language. Disabling unsubscribes, so handlers do not
 * pile up across enable cycles.
 */
using UI.InteractionsComponent;
using UnityEngine;

public class LanguageOneItemCarouselHandler : MonoBehaviour
{
    public OneItemCarousel OneItemCarousel;

    private void Reset()
    {
        if (OneItemCarousel == null)
        {
            OneItemCarousel = GetComponent<OneItemCarousel>();
        }
    }

    private void OnEnable()
    {
        string[] options = LocalizationManager.GetLanguageNames();

        int selectedIndex = FindIndex(options, Singleton<LocalizationManager>.instance.Language);

        // Traditional Chinese moves the selection one entry past the index matched for the current
        // language name. If that name is not in the list, FindIndex gives -1.
        if (Singleton<LocalizationManager>.instance.LocalizationLanguage.IsTraditionalChinese)
        {
            selectedIndex++;
        }

        OneItemCarousel.Setup(options, selectedIndex);
        OneItemCarousel.OnValueChanged += OnChangeValue;
    }

    private void OnDisable()
    {
        OneItemCarousel.OnValueChanged -= OnChangeValue;
    }

    private void OnChangeValue(string value)
    {
        Singleton<LocalizationManager>.instance.Language = value;
    }

    private int FindIndex(string[] options, string str)
    {
        for (int i = 0; i < options.Length; i++)
        {
            if (options[i] == str)
            {
                return i;
            }
        }

        return -1;
    }
}
