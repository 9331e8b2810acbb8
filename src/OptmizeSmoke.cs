/*
 * Unity component with one public OptimizeSmoke method whose body is empty.
 */
using UnityEngine;

public class OptmizeSmoke : MonoBehaviour {

	public void OptimizeSmoke()
	{
	}

}
