/*
 * Holds a 2D amount of the kind that CameraController.EnterCameraPanner accepts.
 */
using UnityEngine;

public class CameraPanner : MonoBehaviour
{
    public Vector2 amount;
}
