/*
 * Shows the application version, prefixed with v, in the Text component on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectVersion : MonoBehaviour {

	Text _text;

	// Use this for initialization
	void Start () {
		_text = GetComponent <Text>();
		_text.text = "v" + Application.version;	
	}

}
