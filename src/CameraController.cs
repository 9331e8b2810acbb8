/*
 * Moves this object after the player each LateUpdate. With followCam set it SmoothDamps straight
 * toward the target minus cameraOffset. Otherwise UpdateCameraPosition lerps x and y separately
 * toward the target minus cameraOffset plus a smoothed panner offset, and replaces an axis with a
 * fixed coordinate while cameraStateData halts it. Halter, panner and zoomer calls change that
 * state from outside, and the shared modifier scales lerp speed: StartLerp drops it to 0.07 and a
 * coroutine raises it, while it is held at 0.5 whenever neither axis is halted. DOTween drives
 * zoom and shakes, and OrthoBounds is refreshed after every non-followCam move.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Cat.LogSystem;

public class CameraController : MonoBehaviour
{
    private static readonly CatLog<CameraController> Log = new CatLog<CameraController>();

    /// <summary>
    /// Player transform, set in Awake and fetched again by HandleCameraFollow if it becomes null.
    /// </summary>
    private Transform target;
    /// <summary>
    /// Subtracted from the target position in both follow modes; every HaltX or HaltY assignment
    /// zeroes it except the first one after Awake or ResetCamera.
    /// </summary>
    public Vector3 cameraOffset = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Used as the SmoothDamp time in followCam mode but as a lerp rate in UpdateCameraPosition,
    /// where a larger value moves faster.
    /// </summary>
    public float smoothDampTimeX = 0.2f;
    /// <summary>
    /// Lerp rate for y; HandleCameraFollow raises it toward four times its Awake value while the
    /// player's y velocity is near yVelocityMin.
    /// </summary>
    public float smoothDampTimeY = 0.3f;

    /// <summary>
    /// SmoothDamp time for pannerLerpedOffset as it chases the panner target.
    /// </summary>
    public float pannerLerpVal = 0.3f;
    
    public bool followCam;

    /// <summary>
    /// True after Awake or ResetCamera; the next HaltX or HaltY assignment clears it instead of
    /// zeroing cameraOffset.
    /// </summary>
    private bool firstHalter;
    /// <summary>
    /// Multiplies both lerp rates; StartLerp, IncreaseLerpSpeed and UpdateCameraPosition keep it
    /// between 0.07 and about 0.5.
    /// </summary>
    private float modifier;

    /// <summary>
    /// Camera view rectangle grown on each axis, refreshed after each UpdateCameraPosition.
    /// </summary>
    public Bounds OrthoBounds { get; private set; }

    public CameraStateData cameraStateData;

    private Vector3 _smoothDampVelocity;
    private Transform _transform;

    /// <summary>
    /// Offset chosen by EnterCameraPanner; it is used only while inCameraPanner is set.
    /// </summary>
    private Vector3 _currPannerOffset;

    [SerializeField]
    private Camera UICamera = null;

    private float _originalOrthoSize;
    /// <summary>
    /// Smoothed panner offset that is added to the target position, with its SmoothDamp velocity
    /// below.
    /// </summary>
    private Vector3 pannerLerpedOffset;
    private Vector3 pannerLerpVelocity;

    bool inCameraPanner;

    /// <summary>
    /// Setting either halt flag also records the camera's current coordinate as the fixed one,
    /// which LockCameraX or LockCameraY may then overwrite.
    /// </summary>
    public bool HaltX
    {
        set
        {
            cameraStateData.haltX = value;
            cameraStateData.fixedXPos = _transform.position.x;

            if (firstHalter)
                firstHalter = false;
            else
                cameraOffset = Vector3.zero;
        }
    }

    public bool HaltY
    {
        set
        {
            cameraStateData.haltY = value;
            cameraStateData.fixedYPos = _transform.position.y;

            if (firstHalter)
                firstHalter = false;
            else
                cameraOffset = Vector3.zero;
        }
    }

    /// <summary>
    /// Set when a halt is released; UpdateCameraPosition clears each one once the camera is back
    /// near the target on that axis.
    /// </summary>
    bool lerpingBackFromHalterX = false;
    bool lerpingBackFromHalterY = false;

    public Camera Camera { get; private set; }

    [SerializeField]
    [Header("Terrys Dream Endgame Shake")]
    float tdShakeDuration = 4f;
    [SerializeField]
    float tdShakeStrenght = 0.025f;
    [SerializeField]
    int tdShakeVibrato = 20;
    [SerializeField]
    float tdShakeRandomness = 90f;

    float _originalYLerp;
    /// <summary>
    /// Written by the DOTween shake and added to the camera position only while
    /// _terrysDreamEndShaking is true.
    /// </summary>
    Vector3 shakeOffset = Vector3.zero;
    bool _terrysDreamEndShaking = false;

    // To use with DOTween instead of the internal lerp system
    private Vector3 ShakeOffsetSetter
    {
        get
        {
            return shakeOffset;
        }
        set
        {
            shakeOffset = value;
        }
    }

    /// <summary>
    /// Awake runs before OnEnable, so target is already set when OnEnable snaps the camera onto it.
    /// _originalYLerp keeps the inspector y rate as the baseline for HandleCameraFollow.
    /// </summary>
    void Awake()
    {
        target = Singleton<GameManager>.instance.PlayerController.transform;
        _transform = transform;
        Camera = Camera.main;
        _originalOrthoSize = Camera.orthographicSize;

        _transform.position = target.position;
        _originalYLerp = smoothDampTimeY;
        firstHalter = true;
        _terrysDreamEndShaking = false;
    }

    void OnDisable()
    {
        PlayerController.OnPlayerDies -= OnPlayerDies;
    }

    /// <summary>
    /// Shakes the Camera's own transform for 0.2 seconds; this is separate from the shakeOffset
    /// path in UpdateCameraPosition.
    /// </summary>
    void OnPlayerDies()
    {
        Camera.DOShakePosition(0.2f, 0.5f, 50, 90f, true);
    }

    void OnEnable()
    {
        _transform.position = target.position;
        PlayerController.OnPlayerDies += OnPlayerDies;
    }

    /// <summary>
    /// Assigning HaltX and then HaltY always leaves cameraOffset at zero, because firstHalter
    /// absorbs at most one of them. firstHalter is set again afterwards, so the next halt keeps the
    /// offset.
    /// </summary>
    public void ResetCamera()
    {
        HaltX = false;
        HaltY = false;
        _smoothDampVelocity = Vector3.zero;
        _currPannerOffset = Vector3.zero;
        pannerLerpedOffset = Vector3.zero;
        pannerLerpVelocity = Vector3.zero;
        firstHalter = true;
    }

    void LateUpdate()
    {
        HandleCameraFollow();
    }

    /// <summary>
    /// A missing target skips the frame after trying to fetch it again. followCam mode returns
    /// after its SmoothDamp, so panning, halts, shake and OrthoBounds are not applied there.
    /// </summary>
    void HandleCameraFollow()
    {
        if (target == null)
        {
            if (Singleton<GameManager>.instance.PlayerController != null)
                target = Singleton<GameManager>.instance.PlayerController.transform;
            return;
        }

        if (followCam)
        {
            _transform.position = Vector3.SmoothDamp(_transform.position, target.position - cameraOffset, ref _smoothDampVelocity, smoothDampTimeX);
            return;
        }

        // While the player's y velocity is at most yVelocityMin + 1, the y rate eases toward 4 ×
        // its baseline; otherwise it snaps back. Example: a baseline of 0.3 targets 1.2, so y
        // catches up faster.
        if (Singleton<GameManager>.instance && Singleton<GameManager>.instance.PlayerController._velocity.y <= Singleton<GameManager>.instance.PlayerController.yVelocityMin + 1f)
            smoothDampTimeY = Mathf.Lerp(smoothDampTimeY, _originalYLerp * 4f, 3f * ApplicationManager.CurrDeltaTime);
        else
            smoothDampTimeY = _originalYLerp;
        // Outside a panner the smoothed offset eases back to zero rather than jumping.
        LerpPanner(inCameraPanner ? _currPannerOffset : Vector3.zero);
        UpdateCameraPosition();
    }

    public void LerpPanner(Vector3 targetOffset)
    {
        // Skips the SmoothDamp once the offset is approximately at the target.
        if (!Utils.AlmostEqualV3(targetOffset, pannerLerpedOffset))
            pannerLerpedOffset = Vector3.SmoothDamp(pannerLerpedOffset, targetOffset, ref pannerLerpVelocity, pannerLerpVal);

    }

    public void EnterCameraPanner(Vector2 amount)
    {
        _currPannerOffset = amount;

        inCameraPanner = true;
    }

    public void ExitCameraPanner()
    {
        _currPannerOffset = Vector2.zero;

        inCameraPanner = false;
    }

    /// <summary>
    /// Tweens over one second to the Awake-time size divided by zoom; for example, an original size
    /// of 5 with zoom 2 gives 2.5.
    /// </summary>
    public void HandleCameraZoomer(int zoom, float lerp)
    {
        Camera.DOOrthoSize(_originalOrthoSize / zoom, 1f).SetEase(Ease.OutQuart);
    }

    /// <summary>
    /// A halter whose type is not X is handled as Y.
    /// </summary>
    public void HandleCameraHalter(ref CameraHalterData halterData)
    {
        if (halterData.HalterType == HalterAxis.X)
            HandleHaltX(ref halterData);
        else
            HandleHalxY(ref halterData);
    }

    /// <summary>
    /// A halter with haltX and mustChangeState locks only if X is not already halted; without
    /// mustChangeState it locks again every time, which restarts the lerp. A halter that clears
    /// both axes with mustChangeState releases X and starts the lerp back.
    /// </summary>
    private void HandleHaltX(ref CameraHalterData halterData)
    {
        if (halterData.haltX)
        {
            if (halterData.mustChangeState)
            {
                if (!cameraStateData.haltX)
                    LockCameraX(halterData);
            }
            else
                LockCameraX(halterData);
        }
        else if (!halterData.haltX && !halterData.haltY && halterData.mustChangeState)
        {
            if (cameraStateData.haltX)
            {
                HaltX = false;
                lerpingBackFromHalterX = true;
            }
        }
    }

    /// <summary>
    /// Applies the same rules as HandleHaltX to the y axis.
    /// </summary>
    private void HandleHalxY(ref CameraHalterData halterData)
    {
        if (halterData.haltY)
        {
            if (halterData.mustChangeState)
            {
                if (!cameraStateData.haltY)
                    LockCameraY(halterData);
            }
            else
                LockCameraY(halterData);
        }
        else if (!halterData.haltX && !halterData.haltY && halterData.mustChangeState)
        {
            if (cameraStateData.haltY)
            {
                HaltY = false;
                lerpingBackFromHalterY = true;
            }
        }
    }

    /// <summary>
    /// HaltX records the current x first. The lines below replace it with the halter's centre or
    /// one edge of its BoxCollider2D, which must exist unless putCameraOnMid is set.
    /// </summary>
    private void LockCameraX(CameraHalterData data)
    {
        HaltX = true;
        StartLerp();

        if (data.putCameraOnMid)
            cameraStateData.fixedXPos = data.transform.position.x;
        else
            cameraStateData.fixedXPos = data.pinCameraToRight ? data.GetComponent<BoxCollider2D>().bounds.max.x : data.GetComponent<BoxCollider2D>().bounds.min.x;
    }

    /// <summary>
    /// pinCameraToBottom selects the collider's bottom edge; otherwise the top edge is used.
    /// </summary>
    private void LockCameraY(CameraHalterData data)
    {
        HaltY = true;
        StartLerp();

        if (data.putCameraOnMid)
            cameraStateData.fixedYPos = data.transform.position.y;
        else
            cameraStateData.fixedYPos = data.pinCameraToBottom ? data.GetComponent<BoxCollider2D>().bounds.min.y : data.GetComponent<BoxCollider2D>().bounds.max.y;
    }

    /// <summary>
    /// StopAllCoroutines ends any running IncreaseLerpSpeed chain so only one chain raises
    /// modifier; it also stops every other coroutine started on this component.
    /// </summary>
    void StartLerp()
    {
        modifier = 0.07f;
        StopAllCoroutines();
        StartCoroutine(IncreaseLerpSpeed());
    }

    /// <summary>
    /// Adds one frame's Time.deltaTime to modifier each frame by starting a fresh copy of itself,
    /// until modifier reaches 0.5. Example: starting from 0.07 at 60 fps takes about 26 frames, and
    /// the last step can overshoot 0.5 slightly.
    /// </summary>
    IEnumerator IncreaseLerpSpeed()
    {
        yield return new WaitForEndOfFrame();
        modifier += Time.deltaTime;

        if (modifier < 0.5f)
            StartCoroutine(IncreaseLerpSpeed());
    }

    void UpdateCameraPosition()
    {
        if (target == null)
            return;

        Vector3 targetPos = target.position - cameraOffset + pannerLerpedOffset;

        // With neither axis halted the lerp runs at full speed.
        if (!cameraStateData.haltY && !cameraStateData.haltX)
            modifier = 0.5f;

        if (cameraStateData.haltX)
            targetPos.x = cameraStateData.fixedXPos;

        if (cameraStateData.haltY)
            targetPos.y = cameraStateData.fixedYPos;

        // These checks use the raw target position, without cameraOffset or the panner offset. The
        // tolerance is 0.05 on x and 0.01 on y, and reaching it stops the speed-up coroutine.
        if (lerpingBackFromHalterX)
        {
            if (Utils.FloatIsApproximately(_transform.position.x, target.position.x, 0.05f))
            {
                lerpingBackFromHalterX = false;
                StopAllCoroutines();
            }
        }

        if (lerpingBackFromHalterY)
        {
            if (Utils.FloatIsApproximately(_transform.position.y, target.position.y, 0.01f))
            {
                lerpingBackFromHalterY = false;
                StopAllCoroutines();
            }
        }

        // The lerp fraction is rate × modifier × CurrDeltaTime. For example, 0.2 × 0.5 × 0.02
        // moves the camera 0.002 of the remaining gap in that frame, so it eases rather than
        // snaps.
        newX = Mathf.Lerp(_transform.position.x, targetPos.x, smoothDampTimeX * modifier * ApplicationManager.CurrDeltaTime);
        newY = Mathf.Lerp(_transform.position.y, targetPos.y, smoothDampTimeY * modifier * ApplicationManager.CurrDeltaTime);

        Vector3 moved = Vector3.zero;
        moved.x = newX;
        moved.y = newY;
        // z is forced to -1 whatever the target's depth.
        moved.z = -1f;

        if (_terrysDreamEndShaking)
            moved += shakeOffset;

        _transform.position = moved;
        Bounds orthoBounds = Camera.OrthographicBounds();
        // Bounds.Expand grows the size by 4 on each axis, which is 2 past each edge.
        orthoBounds.Expand(4);
        OrthoBounds = orthoBounds;
    }

    /// <summary>
    /// Written and read only inside UpdateCameraPosition.
    /// </summary>
    private float newX;
    private float newY;

    public void CenterCamera(Vector3 position)
    {
        _transform.position = position;
    }

    public void SetSpawnerOffset(Vector3 offset)
    {
        cameraOffset = offset;
    }

    /// <summary>
    /// Switches to perspective with a fixed field of view and sets the UI canvas plane distance to
    /// 1.
    /// </summary>
    public void SwitchToPerspective()
    {
        Camera.orthographic = false;
        Camera.fieldOfView = 131.21f;

        Singleton<GameManager>.instance.UIManager.canvas.planeDistance = 1f;
    }

    /// <summary>
    /// Replaces the halt state with the one held by the current quick respawner data.
    /// </summary>
    internal void SetStateFromRespawn()
    {
        cameraStateData = Singleton<GameManager>.instance.currQuickRespawnerData.cameraState;
    }

    /// <summary>
    /// Expects both OLDTVScreen and OLDTVTube components on this object.
    /// </summary>
    public void ActivateOldTVFilter()
    {
        GetComponent<OLDTVScreen>().enabled = true;
        GetComponent<OLDTVTube>().enabled = true;
    }

    public void DeactivateOldTVFilter()
    {
        GetComponent<OLDTVScreen>().enabled = false;
        GetComponent<OLDTVTube>().enabled = false;
    }

    /// <summary>
    /// The flag is set before the tween starts so the shake values are applied from the start.
    /// OnComplete clears it, and after that shakeOffset is no longer added.
    /// </summary>
    public void TerrysDreamEndCameraShake()
    {       
        _terrysDreamEndShaking = true;

        // To use with DOTween
        DOTween.Shake(() => ShakeOffsetSetter, pos => ShakeOffsetSetter = pos, tdShakeDuration, tdShakeStrenght, tdShakeVibrato, tdShakeRandomness, true).OnComplete(() =>
        {
            _terrysDreamEndShaking = false;
        });
    }

    /// <summary>
    /// Applies the size at once, unlike the tween in HandleCameraZoomer.
    /// </summary>
    public void SetCameraOrthoSize(float targetOrthoSize)
    {
        Camera.orthographicSize = targetOrthoSize;
    }

    public float GetCameraOrthoSize()
    {
        return Camera.orthographicSize;
    }
}
