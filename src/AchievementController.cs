/*
 * Turns game events into achievement unlocks. Register subscribes handlers to UI, player,
 * collectible and GameManager events, and UnRegister removes the same six, so the two calls belong
 * in pairs. Each handler checks GameManager counters or its event argument and calls
 * SetAchievement or SetAchievements. When PlatformAchievement is set, unlocks go to it at once;
 * otherwise they are queued and a ConsumeQueue coroutine waits frame by frame until it is set,
 * then drains the queue. The consuming flag keeps a second coroutine from starting while one is
 * pending.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class AchievementController
{
    /// <summary>
    /// Static and shared by every instance; while it is null, unlocks are held in the queue instead
    /// of sent.
    /// </summary>
    public static IPlatformAchievement PlatformAchievement = null;

    private readonly Queue<NecroAchievement> _achievementQueue; 

    /// <summary>
    /// True while a ConsumeQueue coroutine is waiting for the platform or draining the queue.
    /// </summary>
    bool consuming;

    public AchievementController()
    {
        _achievementQueue = new Queue<NecroAchievement>();
    }

    public void Register()
    {
        Singleton<GameManager>.instance.UIManager.OnPupHint += OnPupHint;
        Singleton<GameManager>.instance.PlayerController.OnGameOver += OnGameOver;
        Singleton<GameManager>.instance.PlayerController.OnImpossibleEnder += OnImpossibleEnder;
        CollectibleScript.OnCollected += OnDvdCollected;
        // Note and torch events run the same check, because the achievement needs both totals at
        // their maximum at once.
        Singleton<GameManager>.instance.OnNoteShown += CheckOcd;
        Singleton<GameManager>.instance.OnTorchLit += CheckOcd;
    }

    public void UnRegister()
    {
        Singleton<GameManager>.instance.UIManager.OnPupHint -= OnPupHint;
        Singleton<GameManager>.instance.PlayerController.OnGameOver -= OnGameOver;
        Singleton<GameManager>.instance.PlayerController.OnImpossibleEnder -= OnImpossibleEnder;
        CollectibleScript.OnCollected -= OnDvdCollected;
        Singleton<GameManager>.instance.OnNoteShown -= CheckOcd;
        Singleton<GameManager>.instance.OnTorchLit -= CheckOcd;
    }

    void OnDvdCollected()
    {
        // With >= every pickup from the tenth on sends Collect10 again, not only the tenth.
        if(Singleton<GameManager>.instance.DvdsCollected >= 10)
            SetAchievement(NecroAchievement.Collect10);
        if(Singleton<GameManager>.instance.DvdsCollected == GameManager.MaxDVDs)
            SetAchievement(NecroAchievement.Collect20);
    }

    void CheckOcd()
    {
        if(Singleton<GameManager>.instance.TorchesLitCount == GameManager.MaxTorches && Singleton<GameManager>.instance.NotesShown == GameManager.MaxNotesShown)
        {
            SetAchievement(NecroAchievement.CollectOcd);
        }
    }

    void OnGameOver(GameManager.GameMode gamemode)
    {
        switch (gamemode)
        {
            case GameManager.GameMode.Normal:
                // Capacity 4 is only a starting size; up to five entries can be added below.
                List<NecroAchievement> finished = new List<NecroAchievement>(4);
                finished.Add(NecroAchievement.FinishGame);
                // Example: playTime 1920 with all DVDs and no deaths adds FinishGame,
                // FinishCollect20Within35Min (1920 <= 2100), FinishDieLessThan100 and
                // FinishNeverDied, but not FinishWithin30Min, since 1920 is not below 1800.
                if (Singleton<GameManager>.instance.playTime < 30*60)
                    finished.Add(NecroAchievement.FinishWithin30Min);
                if (Singleton<GameManager>.instance.DvdsCollected == GameManager.MaxDVDs && Singleton<GameManager>.instance.playTime <= 35 * 60)
                    finished.Add(NecroAchievement.FinishCollect20Within35Min);
                if (Singleton<GameManager>.instance.deathCounter < 100)
                    finished.Add(NecroAchievement.FinishDieLessThan100);
                if (Singleton<GameManager>.instance.deathCounter == 0)
                    finished.Add(NecroAchievement.FinishNeverDied);
                
                SetAchievements(finished);
                break;
            case GameManager.GameMode.TerrysDream:
                //nothing
                break;
            // Any mode other than Normal and TerrysDream unlocks nothing and only logs an error.
            default:
                Debug.LogError("GameMode not known!");
                break;
        }
    }

    void OnImpossibleEnder()
    {
        SetAchievement(NecroAchievement.FinishBonus);
    }

    void OnPupHint(PUP_TYPE pupType)
    {
        switch (pupType)
        {
            case PUP_TYPE.BalletSuit:
                SetAchievement(NecroAchievement.Dash);
                break;
            case PUP_TYPE.InvisbleGauntlets:
                SetAchievement(NecroAchievement.Breaker);
                break;
            case PUP_TYPE.JetPack:
                SetAchievement(NecroAchievement.JetPack);
                break;
            case PUP_TYPE.Armor:
                SetAchievement(NecroAchievement.Armor);
                break;
            case PUP_TYPE.EndlessJetpack:
                //nothing
                break;
            default:
                Debug.LogError("PUP_TYPE not known!");
                break;
        }
    }
    /// <summary>
    /// Sends the whole list in one Unlock call when the platform is ready, otherwise queues each
    /// item in list order.
    /// </summary>
    void SetAchievements(List<NecroAchievement> achievements)
    {
        if (PlatformAchievement != null)
        {
            PlatformAchievement.Unlock(achievements.ToArray());
            return;
        }
        foreach (NecroAchievement achv in achievements)
        {
            _achievementQueue.Enqueue(achv);
        }
        // Starts a drain only if none is running; a running coroutine picks up the newly queued
        // items itself.
        if (!consuming)
        {
            Timing.RunCoroutine(ConsumeQueue());
        }

    }
    void SetAchievement(NecroAchievement achievement)
    {
        if (PlatformAchievement != null)
        {
            PlatformAchievement.Unlock(achievement);
            return;
        }
        _achievementQueue.Enqueue(achievement);
        if (!consuming)
        {
            Timing.RunCoroutine(ConsumeQueue());
        }

    }
    IEnumerator<float> ConsumeQueue()
	{
        consuming = true;
        // Polls once per frame; achievements earned before the platform is set keep their arrival
        // order.
        while (PlatformAchievement == null)
        {
            yield return Timing.WaitForOneFrame;
        }
        while (_achievementQueue.Count > 0)
        {
            PlatformAchievement.Unlock(_achievementQueue.Dequeue());
        }
        // Cleared only after the queue is empty, so the next queued unlock starts a fresh
        // coroutine.
        consuming = false;
    }

    public enum NecroAchievement
    {
        Dash,
        Breaker, 
        JetPack,
        Armor,
        FinishGame,
        Collect10,
        Collect20,
        CollectOcd,
        FinishWithin30Min, 
        FinishDieLessThan100, 
        FinishNeverDied, 
        FinishCollect20Within35Min, 
        FinishBonus
    }

}
