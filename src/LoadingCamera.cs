/*
 * Shows this camera only while a level is changing. It starts hidden and disabled, turns on when
 * LevelManager announces a level change, and turns off again once the level has loaded.
 */
using UnityEngine;

public class LoadingCamera : Singleton<LoadingCamera>
{
    private Camera thisCamera;

    void Start()
    {
        thisCamera = GetComponent<Camera>();
        thisCamera.enabled = false;
        gameObject.SetActive(false);

        LevelManager.OnWillChangeLevel += WillLoadLevel;
        LevelManager.OnLevelLoaded += AfterLevelLoaded;
    }

    void OnDestroy()
    {
        // Removing the handlers stops these events from calling into a destroyed object.
        LevelManager.OnWillChangeLevel -= WillLoadLevel;
        LevelManager.OnLevelLoaded -= AfterLevelLoaded;
    }

    private void WillLoadLevel()
    {
        SetLoadingCameraVisibility(true);
    }

    private void AfterLevelLoaded()
    {
        SetLoadingCameraVisibility(false);
    }

    private void SetLoadingCameraVisibility(bool activate)
    {
        gameObject.SetActive(activate);
        thisCamera.enabled = activate;
    }
}
