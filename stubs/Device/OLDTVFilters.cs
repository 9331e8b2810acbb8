// Stand-in for the OLDTV screen filters: camera effects the game switches on and off; nothing is drawn here.
using UnityEngine;

public class OLDTVScreen : MonoBehaviour { }

public class OLDTVTube : MonoBehaviour { }
