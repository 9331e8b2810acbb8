/*
 * Component that only holds an unpauseAll flag for other scripts.
 */
using UnityEngine;

public class AutoFireballPauser : MonoBehaviour {
	public bool unpauseAll;
}
