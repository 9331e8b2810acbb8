using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the wait until the next life comes back, as minutes:seconds.
/// </summary>
public class LivesSystemClock : MonoBehaviour
{
	[SerializeField]
	private Text timeText;

	public void SetClockVisible(bool visible) {
		gameObject.SetActive(visible);
	}

	private void Update() {
		ApplicationManager app = Singleton<ApplicationManager>.instance;
		float left = NecroSettings.SETTINGS.TimeToRecoverLife * 3600f - app.currentTimeToRecoverLife;
		int seconds = Mathf.CeilToInt(Mathf.Max(0f, left));
		timeText.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
	}
}
