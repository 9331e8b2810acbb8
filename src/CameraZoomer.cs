/*
 * Holds zoom and lerp values matching CameraController.HandleCameraZoomer's parameters.
 */
using UnityEngine;

public class CameraZoomer : MonoBehaviour
{
    public int zoom;
    public float lerp;
}
