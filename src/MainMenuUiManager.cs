/*
 * Drives the main menu. Awake switches to the mobile layout and shows a splash ad. Start resets
 * time, animates the logo and builds the list of active items. It then checks whether a save with
 * a current level exists, and waits for that result and for the Unity splash screen, if enabled,
 * before fading the black curtain to clear. The lives display and the Continue button follow
 * SaveData; they are refreshed on recharge events and after the reward and purchase methods save
 * through the platform. Menu actions play a sound, call ApplicationManager and lock the buttons
 * through the optionSelected flag, while OnEnable and OnDisable pair the event subscriptions.
 */
#region Using Directives

using Cat;
using Cat.GameManagement;
using Stores;
using System;
using System.Collections;
using System.Collections.Generic;
using Cat.IO;
using Necro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using Cat.GameManagement.NecroApp;
using Cat.LogSystem;
using DG.Tweening;
using MovementEffects;

#endregion Using Directives

public class MainMenuUiManager : MonoBehaviour, Cat.GameManagement.IPurchaseStore
{
    private static readonly CatLog<MainMenuUiManager> Log = new CatLog<MainMenuUiManager>();

    #region Private Fields

    public Transform necroLogo;

    [SerializeField] private GameObject standaloneVerticalLayout;
    [SerializeField] private GameObject bonusItemStandalone;
    [SerializeField] private GameObject mobileVerticalLayout;
    [SerializeField] private GameObject bonusItemMobile;

    [SerializeField] private GameObject[] menuItemsMobile;
    /// <summary>
    /// Replaced by the mobile array in Awake; when a new game is detected SetContinueButtonSate
    /// rebuilds it without its first entry, so index 0 is the Continue item only until then.
    /// </summary>
    public GameObject[] menuItems;
    /// <summary>
    /// Copy of menuItems holding only the items whose own active flag is set, rebuilt by
    /// ClearUnusedMenuItens; HideCursors walks it.
    /// </summary>
    private List<GameObject> menuItemsList;

    public GameObject confirmationDialog;
    public GameObject confirmationStandalone;
    public GameObject confirmationMobile;
    public Button confirmationDialogCancelButton;

    public Image blackCourtain;
    public Transform arrow;

    [SerializeField] private AudioClip mainIntroClip;
    [SerializeField] private AudioClip menuSelectionClip;
    [SerializeField] private AudioClip menuConfirmClip;
    [SerializeField] private AudioClip menuAcceptClip;

    [SerializeField] private GameObject unlockItem;
    [SerializeField] private GameObject unlockItemStandalone;
    [SerializeField] private GameObject resetUnlockItem;
    [SerializeField] private GameObject sideButtons;

    [SerializeField] private GameObject signedBottonButtons;
    [SerializeField] private GameObject notSignedBottonButtons;

    /// <summary>
    /// Set when a menu action locks the buttons and cleared when they are unlocked; NewGame,
    /// Continue, Bonus, Quit and OpenOptionsScreen return early while it is true.
    /// </summary>
    private bool optionSelected;
    private int selectedItemIndex;
    private int selectedConfirmationItem;
    private float lastBtnPress;

    private bool canHandleInput;
    /// <summary>
    /// True when there is no save or no current level; it decides whether Continue is hidden and
    /// whether CheckNewGameConfirmation starts the game at once or asks first.
    /// </summary>
    private bool newGame;

    [SerializeField] private OptionsScreen optionScreen;
    [SerializeField] private Transform[] confirmationCursorList;
    [SerializeField] private Text[] livesCounterText;
    [SerializeField] private GameObject livesStoreScreen;
    [SerializeField] private LivesSystemClock livesClock;

    private Button[] mobilePauseButtons;
    public Ease startFadeEaseType = Ease.OutSine;
    public float startFadeDuration = 4;

    #endregion Private Fields

    #region Public Methods

    /// <summary>
    /// Clears the unlocked flag, hides the mobile bonus item, shows the unlock item again and
    /// reopens every mobile button for input.
    /// </summary>
    public void ResetUnlock()
    {
        GameSettings.IsGameUnlocked = false;
        bonusItemMobile.SetActive(false);
        unlockItem.SetActive(true);
        MakeAllBtnsInteractable();
    }

    #endregion Public Methods

    #region Unity Methods

    private void Awake()
    {
        // The mobile items, layout and confirmation are used whatever the platform; the standalone
        // ones are switched off.
        menuItems = menuItemsMobile;
        standaloneVerticalLayout.SetActive(false);
        mobileVerticalLayout.SetActive(true);

        confirmationStandalone.SetActive(false);
        confirmationMobile.SetActive(true);

        //Gets all buttons inside the vertical layout
        mobilePauseButtons = mobileVerticalLayout.GetComponentsInChildren<Button>();

        Singleton<AddsManager>.instance.ShowSplash();
    }

    /// <summary>
    /// Handler for the recharge event: refreshes the lives text, then enables Continue when lives
    /// remain or either infinite-life flag is set.
    /// </summary>
    private void OnLifeRecharged()
    {
        SaveData save = ApplicationManager.instance.SaveData;
        UpdateLivesText(save.currentLives, save.infiniteLives || save.temporaryInfiniteLives);

        // A missing save counts as allowed, the same rule _SetContinueButtonState uses.
        bool continueGameAllowed = ApplicationManager.instance.SaveData == null ||
                                   ApplicationManager.instance.SaveData.currentLives > 0 ||
                                   ApplicationManager.instance.SaveData.temporaryInfiniteLives ||
                                   ApplicationManager.instance.SaveData.infiniteLives;
        menuItems[0].GetComponent<Button>().interactable = continueGameAllowed;
    }

    private void Start()
    {
        // Resets time scale to 1 on entering the menu so time-scaled tweens and waits run at
        // normal speed.
        UnityEngine.Time.timeScale=1;

        // The curtain starts opaque black and is cleared later by StartFadeOut.
        blackCourtain = GameObject.Find("BlackCourtain").GetComponent<Image>();
        blackCourtain.color=Color.black;

        // Lowers the logo by 0.1 units, then tweens it up and back forever: the yoyo loop moves
        // between the lowered y and the original y, 1.5 seconds per leg.
        necroLogo.position = necroLogo.position.WithY(necroLogo.position.y - 0.1f);
        necroLogo.DOMoveY(necroLogo.position.y + 0.1f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

        bonusItemMobile.SetActive(GameSettings.IsBonusUnlocked);
        bonusItemStandalone.SetActive(GameSettings.IsBonusUnlocked);

        //makes sure that if the game was already unlocked, the buy buttons will not appear anymore
        if (GameSettings.IsGameUnlocked)
        {
            ClearBuyButtons();
        }

        // Builds menuItemsList from the active items; if ClearBuyButtons ran just above, this
        // rebuilds the same list again.
        ClearUnusedMenuItens();

        //Destroys the arrow visible in the editor
        Destroy(arrow.gameObject);
        // Destroy takes effect only at the end of the frame, so the field is cleared here to keep
        // later code from reaching the doomed object.
        arrow = null;

        //Starts playing the Main Menu theme
        SoundManager.instance.PlayMusicTheme(mainIntroClip);

        Log.Debug("Finished starting MainMenu. Will wait load info");
        // CheckIfNewGame sets loadInfoReady before WaitInfo starts, so the coroutine's wait loop
        // passes on its first check.
        CheckIfNewGame();
        Timing.RunCoroutine(WaitInfo());

        //Checks if game was completed while application was closed. If true we need to send the achievement as soon as possible
        if (PlayerPrefs.HasKey("SentLeaderboard") && PlayerPrefs.HasKey("BestTime") &&
             PlayerPrefs.GetInt("SentLeaderboard") == 0)
        {
            PlatformManager.instance.SaveLeaderboardScore(PlayerPrefs.GetFloat("BestTime"));
        }
    }
    /// <summary>
    /// Shows one of the two bottom-button groups: the signed group for true, the not-signed group
    /// for false; a group left unassigned is skipped.
    /// </summary>
    private void EnableBottomButtons(bool signed)
    {
        //if we have the variables defined, let's enable the correct buttona area
        if (signedBottonButtons != null )
        {
            signedBottonButtons.SetActive(signed);
        }
        if (notSignedBottonButtons!=null)
        {
            notSignedBottonButtons.SetActive(!signed);
        }
    }

    /// <summary>
    /// New game means no save, or a save with no current level. Example: a save whose currLevel is
    /// null gives isNewGame true, so Continue is hidden and dropped from menuItems. Lives text is
    /// updated only when a save exists.
    /// </summary>
    private void CheckIfNewGame()
    {
        var save = ApplicationManager.instance.SaveData;
        var isNewGame = save == null || save.currLevel == null;

        if (save != null)
            UpdateLivesText(save.currentLives, save.infiniteLives || save.temporaryInfiniteLives);

        SetContinueButtonSate(isNewGame);
        // Releases the wait loop in WaitInfo.
        loadInfoReady = true;
    }

    /// <summary>
    /// Index 0 gets the "x N" form and index 1 the bare number, e.g. 3 lives gives "x 3" and "3".
    /// The recharge clock shows only while lives are below the free maximum for the save's
    /// collectible count. Infinite lives show "--" and hide both the clock and the side buttons.
    /// </summary>
    private void UpdateLivesText(ushort lives, bool infiniteLives)
    {
        if (!infiniteLives)
        {
            livesCounterText[0].text = string.Format("x {0}", lives);
            livesCounterText[1].text = string.Format("{0}", lives);
            livesClock.SetClockVisible(lives < NecroSettings.SETTINGS.GetMaxLivesWonFreely(ApplicationManager.instance.SaveData.collectibleCount));
        }
        else
        {
            sideButtons.SetActive(false);
            livesClock.SetClockVisible(false);
            livesCounterText[0].text = string.Format("x --");
            livesCounterText[1].text = string.Format("--");
        }
    }

    /// <summary>
    /// Polls each frame until load info is ready, then either waits for the Unity splash or fades
    /// at once; both paths end by calling SetupCursor.
    /// </summary>
    private IEnumerator<float> WaitInfo()
    {
        while (!loadInfoReady)
        {
            yield return 0;
        }
        
        Log.Debug("Load info arrived");
        if (Cat.PlataformUtils.PlatformUtils.UnitySplashScreenEnabled)
        {
            Timing.RunCoroutine(WaitSplashFinish());
        }
        else
        {
            StartFadeOut(SetupCursor);
        }
    }

    private IEnumerator<float> WaitSplashFinish()
    {
        Log.Debug("Waiting for SplashScreen");
        while (!SplashScreen.isFinished)
        {
            yield return Timing.WaitForOneFrame;
        }

        Log.Debug("SplashFinished, fade out blackCourtain");
        StartFadeOut(SetupCursor);
    }

    /// <summary>
    /// Hides both unlock items and rebuilds the active-item list so the hidden unlock entry drops
    /// out of it.
    /// </summary>
    private void ClearBuyButtons()
    {
        unlockItem.SetActive(false);
        unlockItemStandalone.SetActive(false);
        ClearUnusedMenuItens();
    }

    /// <summary>
    /// Filters by activeSelf, so an item whose own flag is on stays in the list even if a parent is
    /// hidden. Removing anything resets the selection to the first item.
    /// </summary>
    private void ClearUnusedMenuItens()
    {
        menuItemsList = new List<GameObject>(menuItems);
        int removedItems = menuItemsList.RemoveAll(it => !it.activeSelf);
        if (removedItems > 0)
        {
            selectedItemIndex = 0;
        }
    }

    private void SetupCursor()
    {
    }

    /// <summary>
    /// Each item needs a child named "Cursor"; Transform.Find returns null otherwise and reading
    /// gameObject from it would throw.
    /// </summary>
    private void HideCursors()
    {
        foreach (var item in menuItemsList)
        {
            item.transform.Find("Cursor").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Subscribes to recharge and full-game events and tells PlatformManager that the menu is up.
    /// Lives for time away are credited only while calculatedAwayTime is false; setting the flag
    /// first keeps later enables from repeating it.
    /// </summary>
    private void OnEnable()
    {
        ApplicationManager.instance.OnLifeRecharged += OnLifeRecharged;
        IAPPurchaser.OnAcquireFullGame += FullGameAcquired;

        PlatformManager.instance.MainMenuEnabled();

        if (!ApplicationManager.instance.calculatedAwayTime)
        {
            ApplicationManager.instance.calculatedAwayTime = true;
            ApplicationManager.instance.RechargeLifeDuringAwayTime();
            // Persists the recharged lives at once, with no completion callback.
            PlatformManager.instance.PlatformSaveLoad.Save(ApplicationManager.instance._saveData, null);
        }

        // for now, for unsigned users, we are going to ask them to log int
        // can be useful for games that demands the user log in to play.
        if (Cat.GameManagement.PlatformManager.instance.Authenticated )
        {
            EnableBottomButtons(true);
        }
        else
        {
            // Unauthenticated users get the login prompt, and its result picks the bottom buttons.
            OpenLogin();
        }
    }

    /// <summary>
    /// The singletons may already be gone during teardown, so each one is checked with IsNull
    /// before unsubscribing or notifying.
    /// </summary>
    private void OnDisable()
    {
        if (!ApplicationManager.IsNull())
        {
            ApplicationManager.instance.OnLifeRecharged -= OnLifeRecharged;
        }
        if (!IAPPurchaser.IsNull())
        {
            IAPPurchaser.OnAcquireFullGame -= FullGameAcquired;
        }
        if (!PlatformManager.IsNull())
        {
            PlatformManager.instance.MainMenuDisabled();
        }
    }

    /// <summary>
    /// With no progress to lose the game starts straight away; otherwise the confirmation dialog
    /// opens with the first option selected and the second cursor hidden.
    /// </summary>
    public void CheckNewGameConfirmation()
    {
        Log.Debug("CheckNewGameConfirmation called");
        if (newGame)
        {
            NewGame();
        }
        else
        {
            confirmationCursorList[1].gameObject.SetActive(false);
            confirmationDialog.SetActive(true);
            SoundManager.instance.PlayAndDestroy(menuAcceptClip);
            selectedConfirmationItem = 0;
        }
    }

    public void PlayCancelClip()
    {
        SoundManager.instance.PlayAndDestroy(menuAcceptClip);
    }

    private void StartFadeOut(Action onComplete)
    {
        // We use the bootstrap curtain and then move on to the fade out effect
        // showing the other COURTAIN
        blackCourtain.color = Color.black;

        // Fades from black to transparent over 1 second, then calls onComplete.
        FadeCourtain(Color.clear, 1f, Ease.InSine, onComplete);
    }

    /// <summary>
    /// Sets the curtain to white for 0.05 seconds, then fades it from white to black over 1 second
    /// with an OutFlash ease before calling onComplete.
    /// </summary>
    public void FlashWhiteAndFadeToBlack(Action onComplete)
    {
        Timing.RunCoroutine(FlashWhite(Color.white, 0.05f, () =>{
                blackCourtain.color = Color.white;
                FadeCourtain(Color.black, 1f, Ease.OutFlash, onComplete);
        }));
    }

    private IEnumerator<float> FlashWhite(Color color, float duration, Action onComplete)
    {
        if (blackCourtain == null)
        {
            blackCourtain = GameObject.Find("BlackCourtain").GetComponent<Image>();
        }

        // DOKill(false) stops running curtain tweens without completing them, so an earlier fade
        // cannot overwrite the flash color and its OnComplete does not fire.
        blackCourtain.DOKill(false);

        var oldColor = blackCourtain.color;
        blackCourtain.color = color;

        yield return Timing.WaitForSeconds(duration);

        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void FadeCourtain(Color color, float duration = 0, Ease easeFunction = Ease.InSine, Action onComplete = null)
    {
        // fade courtain to 'color', in the defined duration and then 
        // call the action 'onComplete' in the end, if defined.
        if (blackCourtain == null)
        {
            blackCourtain = GameObject.Find("BlackCourtain").GetComponent<Image>();
        }

        // Killing first keeps two fades from fighting over the color and drops the earlier fade's
        // callback.
        blackCourtain.DOKill(false);
        blackCourtain.DOColor(color, duration)
            .SetEase(easeFunction)
            .OnComplete(() =>{
                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }

    /// <summary>
    /// Reward for a watched video: AddLives works out the new count from the current lives and the
    /// collectible count. With no save a fresh SaveData is used, and it becomes
    /// ApplicationManager's save only once the platform save callback runs.
    /// </summary>
    public void OnVideoWatched()
    {
        ApplicationManager appManager = ApplicationManager.instance;
        SaveData currData = appManager.SaveData ?? new SaveData();

        //buy lives
        currData.currentLives = NecroSettings.SETTINGS.AddLives(currData.currentLives, currData.collectibleCount);

        PlatformManager.instance.PlatformSaveLoad.Save(currData, () => {
            ApplicationManager.instance.SaveData = currData;
            UpdateLivesText(currData.currentLives, currData.infiniteLives || currData.temporaryInfiniteLives);

            //Let's unblock other buttons afterward
            menuItems[0].GetComponent<Button>().interactable = true;
        });
    }

    /// <summary>
    /// Adds in ushort arithmetic: the int is cast to ushort and the sum wraps past 65535, e.g.
    /// 65535 plus 1 stores 0. The save callback then installs the data, refreshes the text and
    /// enables the first menu item.
    /// </summary>
    public void BuyLives(int lives)
    {
        ApplicationManager appManager = ApplicationManager.instance;
        SaveData currData = appManager.SaveData ?? new SaveData();

        //buy lives
        currData.currentLives += (ushort)lives;

        PlatformManager.instance.PlatformSaveLoad.Save(currData, () =>
        {
            ApplicationManager.instance.SaveData = currData;
            UpdateLivesText(currData.currentLives, currData.infiniteLives || currData.temporaryInfiniteLives);

            //Let's unblock other buttons afterward
            menuItems[0].GetComponent<Button>().interactable = true;
        });

        // Runs right away, without waiting for the save callback.
        UnityEngine.Time.timeScale = 1;
    }

    /// <summary>
    /// Same flow as BuyLives, also setting hideAdds so the saved data records the ad removal.
    /// </summary>
    public void RemoveAdds(int lives)
    {
        ApplicationManager appManager = ApplicationManager.instance;
        SaveData currData = appManager.SaveData ?? new SaveData();

        //buy lives
        currData.currentLives += (ushort)lives;
        currData.hideAdds = true;

        PlatformManager.instance.PlatformSaveLoad.Save(currData, () =>
        {
            ApplicationManager.instance.SaveData = currData;
            UpdateLivesText(currData.currentLives, currData.infiniteLives || currData.temporaryInfiniteLives);

            //Let's unblock other buttons afterward
            menuItems[0].GetComponent<Button>().interactable = true;
        });

        UnityEngine.Time.timeScale = 1;
    }

    /// <summary>
    /// Sets the temporary infinite flag; the text update passes true directly, so it shows "--"
    /// whatever the lives count.
    /// </summary>
    public void GetTemporaryInfiniteLife()
    {
        ApplicationManager appManager = ApplicationManager.instance;
        SaveData currData = appManager.SaveData ?? new SaveData();

        //buy lives
        currData.temporaryInfiniteLives = true;
        PlatformManager.instance.PlatformSaveLoad.Save(currData, () =>
        {
            ApplicationManager.instance.SaveData = currData;
            UpdateLivesText(currData.currentLives, true);

            //Let's unblock other buttons afterward
            menuItems[0].GetComponent<Button>().interactable = true;
        });

        UnityEngine.Time.timeScale = 1;
    }

    /// <summary>
    /// Same as GetTemporaryInfiniteLife, but sets the infinite-lives flag.
    /// </summary>
    public void GetInfiniteLife()
    {
        ApplicationManager appManager = ApplicationManager.instance;
        SaveData currData = appManager.SaveData ?? new SaveData();

        //buy lives
        currData.infiniteLives = true;
        PlatformManager.instance.PlatformSaveLoad.Save(currData, () =>
        {
            ApplicationManager.instance.SaveData = currData;
            UpdateLivesText(currData.currentLives, true);

            //Let's unblock other buttons afterward
            menuItems[0].GetComponent<Button>().interactable = true;
        });

        UnityEngine.Time.timeScale = 1;
    }

    /// <summary>
    /// Order matters: _SetContinueButtonState hides menuItems[0] while it is still Continue, and
    /// only then is the array rebuilt without it. Example: 5 items give a new array of 4, copied
    /// from index 1.
    /// </summary>
    public void SetContinueButtonSate(bool newGame)
    {
        this.newGame = newGame;
        _SetContinueButtonState();

        if (this.newGame)
        {
            var newItems = new GameObject[menuItems.Length - 1];
            Array.Copy(menuItems, 1, newItems, 0, newItems.Length);
            menuItems = newItems;
        }
    }

    /// <summary>
    /// Continue is interactable when no save exists, lives are above zero or either infinite flag
    /// is set; it is shown only when this is not a new game.
    /// </summary>
    private void _SetContinueButtonState()
    {
        var continueGameAllowed = ApplicationManager.instance.SaveData == null ||
                                  ApplicationManager.instance.SaveData.currentLives > 0 ||
                                  ApplicationManager.instance.SaveData.temporaryInfiniteLives ||
                                  ApplicationManager.instance.SaveData.infiniteLives;
        menuItems[0].SetActive(!newGame);
        menuItems[0].GetComponent<Button>().interactable = continueGameAllowed;
    }

    /// <summary>
    /// The optionSelected guard ignores a second press, because MakeAllBtnsNonInteractable sets
    /// that flag right after the first.
    /// </summary>
    public void  NewGame()
    {
        if (optionSelected) return;

        SoundManager.instance.PlayAndDestroy(menuConfirmClip);
        ApplicationManager.instance.StartNewGame();
        MakeAllBtnsNonInteractable();
        DisableButtons();
        SoundManager.instance.StopMusicTheme();
    }

    //Only for PC version
    public void Quit()
    {
        if (optionSelected) return;

        SoundManager.instance.PlayAndDestroy(menuAcceptClip);

        // Unlike the other actions, this one leaves the music theme playing.
        ApplicationManager.instance.QuitGame();
        MakeAllBtnsNonInteractable();
        DisableButtons();
    }

    /// <summary>
    /// Same guard and lockdown as NewGame, but resumes the saved game.
    /// </summary>
    public void Continue()
    {
        if (optionSelected) return;

        SoundManager.instance.PlayAndDestroy(menuConfirmClip);
        ApplicationManager.instance.ContinueGame();
        MakeAllBtnsNonInteractable();
        DisableButtons();
        SoundManager.instance.StopMusicTheme();
    }

    /// <summary>
    /// Same guard and lockdown as NewGame, calling StartTerrysDream instead.
    /// </summary>
    public void Bonus()
    {
        if (optionSelected) return;
        SoundManager.instance.PlayAndDestroy(menuConfirmClip);
        ApplicationManager.instance.StartTerrysDream();
        MakeAllBtnsNonInteractable();
        DisableButtons();
        SoundManager.instance.StopMusicTheme();
    }

    #endregion Unity Methods

    #region Private Methods

    /// <summary>
    /// Hides both layouts after a menu action; the buttons are already non-interactable by then.
    /// </summary>
    private void DisableButtons()
    {
        standaloneVerticalLayout.SetActive(false);
        mobileVerticalLayout.SetActive(false);
    }

    /// <summary>
    /// Shows the pointer and restarts a 3-second timer tagged "cursor-visibility"; killing the tag
    /// first means only the latest timer hides it, so the pointer stays visible while calls keep
    /// coming.
    /// </summary>
    void HandleMouseCursorVisibility()
    {
        Cursor.visible = true;

        Timing.KillCoroutines("cursor-visibility");

        Timing.RunCoroutine(WaitAndHideMouseCursor(), "cursor-visibility");
    }

    IEnumerator<float> WaitAndHideMouseCursor()
    {
        yield return Timing.WaitForSeconds(3.0f);
        Cursor.visible = false;
    }

    /// <summary>
    /// Only buttons under the mobile layout are changed, and GetComponentsInChildren skips inactive
    /// children by default.
    /// </summary>
    public void MakeAllBtnsNonInteractable()
    {
        //when menu is disabled, we need to desable all buttons
        Button[] buttons = mobileVerticalLayout.GetComponentsInChildren<Button>();
        foreach (var b in buttons)
        {
            b.interactable = false;
        }

        optionSelected = true;
    }

    /// <summary>
    /// Counterpart of MakeAllBtnsNonInteractable; it also clears optionSelected so menu actions are
    /// accepted again.
    /// </summary>
    public void MakeAllBtnsInteractable()
    {
        Debug.LogWarning("XXX MakeAllBtnsInteractable");
        //when menu is enabled, we need to enable all buttons
        Button[] buttons = mobileVerticalLayout.GetComponentsInChildren<Button>();
        foreach (var b in buttons)
        {
            b.interactable = true;
        }

        optionSelected = false;
    }

    public void PlayAcceptSFX()
    {
        SoundManager.instance.PlayAndDestroy(menuAcceptClip);
    }

    /// <summary>
    /// Authenticate reports through its callback, and the result switches the bottom buttons to the
    /// signed or not-signed group.
    /// </summary>
    public void OpenLogin()
    {
        Social.localUser.Authenticate(success => {

            EnableBottomButtons(success);
            if (!success)
            {
                Debug.Log("Failed to authenticate");
            }
        });
    }

    /// <summary>
    /// Does nothing unless PlatformManager reports an authenticated user.
    /// </summary>
    public void OpenLeaderboard()
    {
        if (Cat.GameManagement.PlatformManager.instance.Authenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }

    /// <summary>
    /// Returns while another action holds the lock; past the check optionSelected is already false
    /// and stays so, leaving the menu buttons usable.
    /// </summary>
    public void OpenOptionsScreen()
    {
        UnityEngine.Debug.LogWarning("OpenOptionsScreen");
        if(optionSelected)
        { 
            return;
        }

        optionSelected = false;

        //show action
        optionScreen.ToggleOptionsMenuVisibility(true);
    }

    #endregion Private Methods

    /// <summary>
    /// These wrappers forward to the matching methods; InfinityLife also hides the side buttons, as
    /// UpdateLivesText does for infinite lives.
    /// </summary>
    public void SimpleBuyLifes(int lives)
    {
        BuyLives(lives);
    }

    public void RemoveForcedAds(int lives)
    {
        RemoveAdds(lives);
    }

    public void TemporaryInifnityLife()
    {
        GetTemporaryInfiniteLife();
    }

    public void InfinityLife()
    {
        GetInfiniteLife();
        sideButtons.SetActive(false);
    }

    public void WatchVideo()
    {
        OnVideoWatched();
    }

    /// <summary>
    /// Handler for IAPPurchaser.OnAcquireFullGame, subscribed in OnEnable; it hides the buy
    /// entries.
    /// </summary>
    void FullGameAcquired()
    {
        ClearBuyButtons();
    }
    /// <summary>
    /// Set by CheckIfNewGame and polled by WaitInfo.
    /// </summary>
    private bool loadInfoReady;
}
