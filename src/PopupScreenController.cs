using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game lives counter and the popups for no lives left and for the full game offer.
/// </summary>
public class PopupScreenController : MonoBehaviour
{
	[SerializeField]
	private Text livesText;

	[SerializeField]
	private GameObject noLifePopup;

	[SerializeField]
	private GameObject buyGameOfferPopup;

	[SerializeField]
	private LivesSystemClock livesClock;

	// A life that comes back while the no-life popup shows closes it and resumes play.
	public void SetTotalLives(ushort lives, bool infiniteLives) {
		livesText.text = infiniteLives ? "x --" : string.Format("x {0}", lives);
		if (noLifePopup.activeSelf && (lives > 0 || infiniteLives))
			ShowNoLifePopup(false);
	}

	public void OnInfiniteLife() {
		GameManager gameManager = Singleton<GameManager>.instance;
		SetTotalLives(gameManager.CurrentLives, gameManager.HasInfiniteLife());
	}

	public void ShowBuyGameOfferPopup() {
		if (GameSettings.IsGameUnlocked || !Singleton<GameManager>.instance.PauseGame(false))
			return;
		buyGameOfferPopup.SetActive(true);
	}

	public void CloseBuyGameOfferPopup() {
		buyGameOfferPopup.SetActive(false);
		Singleton<GameManager>.instance.UnpauseGame(true);
	}

	// Shown with the game paused, which the pause menu can't undo; hiding it resumes play.
	public void ShowNoLifePopup(bool show) {
		Singleton<GameManager>.instance.CanPause = !show;
		noLifePopup.SetActive(show);
		livesClock.SetClockVisible(show);
		if (!show)
			Singleton<GameManager>.instance.UnpauseGame(true);
	}
}
