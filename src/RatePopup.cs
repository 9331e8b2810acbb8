/*
 * Opens the store page, records in PlayerPrefs and ApplicationManager that the game was rated,
 * then closes the popup.
 */
using UnityEngine;

public class RatePopup : MonoBehaviour {

	private const string GAME_ID = "YOUR_APP_ID";
    
	public bool unpause = true;

	public void RateGame()
	{
		Application.OpenURL("market://details?id=" + GAME_ID);
		PlayerPrefs.SetInt("rated", 1);
		Singleton<ApplicationManager>.instance.ratedGame = true;

		ClosePopUp();
	}

	public void ClosePopUp ()
	{
		//unpause, then close
		if (unpause)
		{
			Singleton<GameManager>.instance.UnpauseGame(true);
		}
		// Resetting the flag means a skipped unpause only applies to one close.
		unpause = true;

		this.gameObject.SetActive(false);
	}
}
