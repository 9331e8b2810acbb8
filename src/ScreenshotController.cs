/*
 * Renders a shareable screenshot. It fills the death count and progress texts, reads the camera's
 * render texture into a PNG in the temporary cache, and hands that file to the native share sheet.
 * Stats come from the running GameManager when one exists, otherwise from save data. Setting
 * takeShot starts a shot in the same way as calling TakeScreenshot, and Update clears the flag.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotController : MonoBehaviour
{
    public Camera Camera;
    public bool takeShot;
    public Text DeathsCount;
    public Text Progress;
    ApplicationManager _applicationManager;
    RenderTexture _renderTexture;
    NecroSettings _settings;

    void Start()
    {
        _applicationManager = Singleton<ApplicationManager>.instance;
        _settings = NecroSettings.SETTINGS;
        _renderTexture = Camera.targetTexture;
    }

    public void UdateTextValues()
    {
        if (Singleton<GameManager>.instance != null)
        {
            DeathsCount.text = Singleton<GameManager>.instance.deathCounter.ToString();
            // The format gives two digits on each side of the point, so 5.5 becomes "05.50 %".
            var progress = _settings.GetProgress(Singleton<GameManager>.instance.LastCheckpoint).ToString("00.00");
            Progress.text = progress + " %";
        }
        else
        {
            DeathsCount.text = _applicationManager.SaveData.deathCount.ToString();
            var progress = _settings.GetProgress(_applicationManager.SaveData.lastCheckpoint).ToString("00.00");
            Progress.text = progress + " %";
        }
    }

    void Update()
    {
        if (takeShot)
        {
            takeShot = false;
            StartCoroutine(ScreenshotCoroutine());
        }
    }

    public void TakeScreenshot()
    {
        StartCoroutine(ScreenshotCoroutine());
    }

    IEnumerator ScreenshotCoroutine()
    {
        UdateTextValues();

        // Reading after the frame ends picks up the frame rendered with the updated texts.
        yield return new WaitForEndOfFrame();

        var texture = new Texture2D(_renderTexture.width, _renderTexture.height);
        // ReadPixels copies from the active render texture, so the camera's target must be made
        // active first.
        RenderTexture.active = _renderTexture;
        texture.ReadPixels(new Rect(0, 0, _renderTexture.width, _renderTexture.height), 0, 0);
        texture.Apply();

        var imageFinalPath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(imageFinalPath, texture.EncodeToPNG());

        new NativeShare().AddFile(imageFinalPath).Share();

        // Only the in-memory texture is freed; the file stays on disk and the next shot overwrites
        // it.
        Destroy(texture);
    }
}
