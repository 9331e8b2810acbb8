/*
 * Per-halter settings that CameraController.HandleCameraHalter reads to lock or release a camera
 * axis.
 */
using UnityEngine;

public class CameraHalterData : MonoBehaviour
{
    public HalterAxis HalterType;
    public bool haltX;
    public bool haltY;
    public bool putCameraOnMid;
    public bool pinCameraToRight;
    public bool pinCameraToBottom;
    public bool resetLerpOnHalt;
    public bool mustChangeState;
}
