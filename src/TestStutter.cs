/*
 * Moves a Rigidbody2D body right while blocking the main thread at intervals, to compare motion
 * smoothness under hitches. Awake turns vsync off, disables the component and schedules Restart
 * after WaitTime, which records start position and time and applies the chosen mode. Normal moves
 * in Update, Late in LateUpdate, Fixed uses one physics impulse; N, F and T switch modes and V
 * toggles vsync. The run quits after 30 real-time minutes and logs totals on quit.
 */
using UnityEngine;
using MovementEffects;

public class TestStutter : MonoBehaviour {

    public enum MoveType
    {
        Normal,
        Fixed,
        Late,
    }

    float _peekCooldown;
    Vector3 _startPos;
    
    Rigidbody2D _rigid;
    float _startTime;
    
    public float WaitTime = 4;
    /// <summary>
    /// Every PeekRateEverySec seconds Update sleeps StutterMs milliseconds, so 30 ms about every
    /// 0.2 s.
    /// </summary>
    int StutterMs = 30;
    float PeekRateEverySec = .2f;
    

    float _elapsedTime;
    public MoveType _moveType = MoveType.Fixed;
    float Units = 10;
    float Force = 10;

	void Awake () 
	{
        _rigid = GetComponent<Rigidbody2D>();
        SetVsync(false);
        enabled = false;
        Timing.CallDelayed(WaitTime, Restart);
	}

    void Restart()
    {
        enabled = true;
        _startPos = transform.position;
        SetMoveType(_moveType);
        _startTime = Time.realtimeSinceStartup;
    }
	

	void Update () 
	{
        
        if (Time.timeSinceLevelLoad < WaitTime)
            return;
       
        // 30*60 = 1800 seconds of real time after Restart.
        if (Time.realtimeSinceStartup - _startTime > 30 * 60)
            ApplicationManager.Quit();
        _peekCooldown += Time.deltaTime;
        if(_peekCooldown > PeekRateEverySec)
        {
            // Blocks the main thread to force one long frame.
            System.Threading.Thread.Sleep(StutterMs);
            _peekCooldown = 0;
        }
        if(Input.GetKeyDown(KeyCode.N))
            SetMoveType(MoveType.Normal);
        if(Input.GetKeyDown(KeyCode.F))
            SetMoveType(MoveType.Fixed);
        if(Input.GetKeyDown(KeyCode.T))
            SetMoveType(MoveType.Late);
        
        if(Input.GetKeyDown(KeyCode.V))
            SetVsync(QualitySettings.vSyncCount == 0);


		if (_moveType == MoveType.Normal)
			DoMovement ();


	}

    void SetVsync(bool on)
    {
        if(on)
        {
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
            Debug.Log("vsync on");
        }
        else
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = -1;
            Debug.Log("vsync off");
        }
    }

    void SetMoveType(MoveType type)
    {
		// Every mode switch starts over from the recorded position with zero velocity.
		transform.position = _startPos;
		_rigid.velocity = Vector2.zero;
        _moveType = type;
        Units = Mathf.Abs(Units);
        Force = Mathf.Abs(Force);
        if (_moveType == MoveType.Fixed)
        {
            // Fixed mode gets one impulse only; physics carries the body afterwards.
            _rigid.AddForce(Vector2.right * Force, ForceMode2D.Impulse);
        }
    }

    void FixedUpdate()
    {
        if (_moveType == MoveType.Fixed)
            OtherMovementFixed();
    }
    void LateUpdate()
    {
        if (_moveType == MoveType.Late)
            DoMovement();
    }

    void DoMovement()
    {
        // Frame-rate independent: at 60 fps with Units 10 the body moves about 0.167 per frame.
        float delta = Units * Time.deltaTime;
        transform.position += Vector3.right * delta;
        _elapsedTime += Time.deltaTime;
    }
    void OtherMovementFixed()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed time step.
        _elapsedTime += Time.deltaTime;

    }
    void OnApplicationQuit()
    {
        float totalTime = Time.realtimeSinceStartup - _startTime;
        Debug.LogFormat("Stutter updateType:{0} totalTime:{1} simulatedElapsed:{2} totalDist:{3}", 
            _moveType, totalTime, _elapsedTime, transform.position.x-_startPos.x);
    }
}
