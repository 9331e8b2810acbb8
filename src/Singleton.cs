using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	// Found in the scene when asked before its Awake; null when there is none.
	public static T instance {
		get {
			if (_instance == null)
				_instance = FindObjectOfType<T>();
			return _instance;
		}
	}

	public static bool IsNull() {
		return instance == null;
	}

	// Keeps the first instance; a later one removes itself.
	private void Awake() {
		if (_instance != null && _instance != this) {
			enabled = false;
			Destroy(this);
			return;
		}
		_instance = this as T;
		SingletonAwake();
	}

	protected virtual void SingletonAwake() {
	}

	protected virtual void OnDestroy() {
		if (_instance == this)
			_instance = null;
	}
}
