/*
 * Holds an integer uid whose setter accepts only the first assignment.
 */
using UnityEngine;

public class C2Object : MonoBehaviour {
	[SerializeField]
	int uid;

	bool isUidSet;

	public int Uid {
		get {
			return uid;
		}
		set {
			if (!isUidSet) {
				uid = value;
				isUidSet = true;
			}
		}
	}
}
