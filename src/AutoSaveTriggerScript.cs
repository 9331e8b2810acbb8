/*
 * Component that only holds used and isDisposble flags for other scripts.
 */
using UnityEngine;

public class AutoSaveTriggerScript : MonoBehaviour {
	public bool used;
	public bool isDisposble;
}
