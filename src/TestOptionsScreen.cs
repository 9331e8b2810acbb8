/*
 * On enable, activates the first OptionsScreen found, including inactive ones; throws if none
 * exists.
 */
using UnityEngine;

public class TestOptionsScreen : MonoBehaviour {

    void OnEnable()
    {
        var optionsList = Resources.FindObjectsOfTypeAll<OptionsScreen>();
        OptionsScreen options = optionsList[0];
        options.gameObject.SetActive(true);
    }

    
}
