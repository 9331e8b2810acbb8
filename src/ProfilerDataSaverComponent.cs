/*
 * Once RecordData is called, writes Unity profiler binary logs to persistentDataPath, switching to
 * a new numbered profilerLog file every 300 frames.
 */
using UnityEngine;
using UnityEngine.Profiling;
using System.Collections;

public class ProfilerDataSaverComponent : MonoBehaviour {
	
	private int count;

	void Start () {
		Profiler.logFile = string.Empty;
	}

	public void RecordData()
	{
        // Stopping first keeps a single recording loop running, and resetting count makes file
        // names start again at profilerLog0.
        StopAllCoroutines();
        count = 0;
        StartCoroutine(SaveProfilerData());
    }

	IEnumerator SaveProfilerData() {
		while(true) {

			string filepath = Application.persistentDataPath + "/profilerLog" + count;

			Profiler.logFile = filepath;
			Profiler.enableBinaryLog = true;
			Profiler.enabled = true;

            for (int i = 0; i < 300; i++)
            {
                yield return new WaitForEndOfFrame ();
                if(!Profiler.enabled)
                    Profiler.enabled = true;
            }

			count++;
		}
	}
}
