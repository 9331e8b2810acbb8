/*
 * On start, switches the canvas scaler to a wider reference resolution when the camera is wider
 * than 16:9 (about 1.78).
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScaler : MonoBehaviour
{
    public Camera camera;
    CanvasScaler canvasScaler;

    void Start()
    {
        canvasScaler = GetComponent<CanvasScaler>();

        // ratio screen between wide then 16:9
        if (camera.aspect > (16.0f / 9.0f))
        {
            canvasScaler.referenceResolution = new Vector2(2050, 900);
        }
    }
}
