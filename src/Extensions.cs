/*
 * Extension helpers for Animator parameters, vector components and orthographic camera bounds.
 */
using UnityEngine;

public static class AnimatorExtensions
{
	/// <summary>
	/// A null animator reports false; otherwise parameter names are compared exactly.
	/// </summary>
	public static bool ContainsParam(this Animator animator, string paramName) {
		if (animator == null)
			return false;
		foreach (AnimatorControllerParameter param in animator.parameters) {
			if (param.name == paramName)
				return true;
		}
		return false;
	}
}

public static class UnityExtensions
{
	public static Vector3 WithX(this Vector3 v, float x) {
		return new Vector3(x, v.y, v.z);
	}

	public static Vector3 WithY(this Vector3 v, float y) {
		return new Vector3(v.x, y, v.z);
	}

	// The orthographic camera's view in world units.
	public static Bounds OrthographicBounds(this Camera camera) {
		float height = camera.orthographicSize * 2f;
		// Width follows the screen aspect: size 5 on 1920x1080 gives height 10 and width about
		// 17.78.
		float width = height * Screen.width / Screen.height;
		return new Bounds(camera.transform.position, new Vector3(width, height, 0f));
	}
}
