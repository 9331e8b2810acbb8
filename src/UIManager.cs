using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game screen: curtains, pause menu, power-up hints, jetpack bar, end slides and logos.
/// </summary>
public class UIManager : MonoBehaviour
{
	public Canvas canvas;

	[SerializeField]
	private Image blackCourtain;

	[SerializeField]
	private Image whiteCourtain;

	[SerializeField]
	private OptionsScreen pauseScreen;

	// One hint per PUP_TYPE, in its order.
	[SerializeField]
	private GameObject[] pupHints;

	[SerializeField]
	private float pupHintSeconds = 3f;

	[SerializeField]
	private Slider jetpackBar;

	[SerializeField]
	private GameObject[] endgameSlides;

	[SerializeField]
	private GameObject[] terryEndSlides;

	[SerializeField]
	private float slideSeconds = 3f;

	[SerializeField]
	private GameObject demoScreen;

	[SerializeField]
	private GameObject necroLogo;

	[SerializeField]
	private GameObject terrysLogo;

	[SerializeField]
	private GameObject saveIndicator;

	[HideInInspector]
	public bool isShowingSlides;

	private bool[] _pupHintShown = new bool[Enum.GetValues(typeof(PUP_TYPE)).Length];

	public bool IsShowingPUPHint { get; private set; }

	public event Action<PUP_TYPE> OnPupHint;

	public void HideBlackCourtain(float duration) {
		blackCourtain.DOKill(false);
		if (duration <= 0f)
			blackCourtain.color = Color.clear;
		else
			blackCourtain.DOColor(Color.clear, duration);
	}

	public void ActivateWhiteCourtain() {
		whiteCourtain.gameObject.SetActive(true);
		whiteCourtain.color = Color.clear;
		whiteCourtain.DOColor(Color.white, 2f);
	}

	public void ShowPause() {
		pauseScreen.ToggleOptionsMenuVisibility(true);
	}

	public void ResumeGame() {
		pauseScreen.ToggleOptionsMenuVisibility(false);
		Singleton<GameManager>.instance.UnpauseGame(true);
	}

	// Each hint shows once; the player's input stays locked while it shows.
	public void ShowPupHint(PUP_TYPE type) {
		if (_pupHintShown[(int)type])
			return;
		_pupHintShown[(int)type] = true;
		IsShowingPUPHint = true;
		Singleton<GameManager>.instance.PlayerController.LockInput();
		pupHints[(int)type].SetActive(true);
		if (OnPupHint != null)
			OnPupHint(type);
		StartCoroutine(HidePupHint(pupHints[(int)type]));
	}

	private IEnumerator HidePupHint(GameObject hint) {
		yield return WaitUnscaled(pupHintSeconds);
		hint.SetActive(false);
		IsShowingPUPHint = false;
		GameManager gameManager = Singleton<GameManager>.instance;
		if (!gameManager.paused)
			gameManager.PlayerController.UnlockInput();
	}

	public void ActivateJetpackBar() {
		jetpackBar.gameObject.SetActive(true);
	}

	public void DeactivateJetpackBar() {
		jetpackBar.gameObject.SetActive(false);
	}

	// The fuel left, as a share of a full jetpack.
	public void UpdateJetpackBar(float jetpackTimer) {
		jetpackBar.value = jetpackTimer / Singleton<GameManager>.instance.PlayerController.jetpackDuration;
	}

	public void ShowEndgameZerada(Action onEnd) {
		StartCoroutine(ShowSlides(endgameSlides, false, onEnd));
	}

	public void ShowTerryEndZerada() {
		StartCoroutine(ShowSlides(terryEndSlides, true, null));
	}

	// The screen goes black, then the warp happens.
	public void ShowWarpToEntrance(Action warp) {
		blackCourtain.DOKill(false);
		blackCourtain.DOColor(Color.black, 1f).OnComplete(() => warp());
	}

	// Play stops while it shows, and the pause menu can't undo that.
	public void ShowDemoScreen() {
		GameManager gameManager = Singleton<GameManager>.instance;
		gameManager.PauseGame(false);
		gameManager.CanPause = false;
		demoScreen.SetActive(true);
	}

	// Closing takes the player back to the last respawner, as the pause menu's Retry does.
	public void CloseDemoScreen() {
		demoScreen.SetActive(false);
		Singleton<GameManager>.instance.CanPause = true;
		ResumeGame();
		Singleton<GameManager>.instance.Retry();
	}

	public void ShowNecroLogo() {
		StartCoroutine(ShowFor(necroLogo, 3f));
	}

	public void ShowTerrysLogo() {
		StartCoroutine(ShowFor(terrysLogo, 3f));
	}

	public void ShowSaveIndicator() {
		StartCoroutine(ShowFor(saveIndicator, 1f));
	}

	private IEnumerator ShowFor(GameObject item, float seconds) {
		item.SetActive(true);
		yield return WaitUnscaled(seconds);
		item.SetActive(false);
	}

	private IEnumerator WaitUnscaled(float seconds) {
		float end = Time.unscaledTime + seconds;
		while (Time.unscaledTime < end)
			yield return null;
	}

	// Each slide shows for slideSeconds; the last stays when keepLast (the game is over).
	private IEnumerator ShowSlides(GameObject[] slides, bool keepLast, Action onEnd) {
		isShowingSlides = true;
		for (int i = 0; i < slides.Length; i++) {
			slides[i].SetActive(true);
			yield return WaitUnscaled(slideSeconds);
			if (!keepLast || i < slides.Length - 1)
				slides[i].SetActive(false);
		}
		isShowingSlides = false;
		if (onEnd != null)
			onEnd();
		if (!keepLast)
			Singleton<GameManager>.instance.PlayerController.UnlockInput();
	}
}
