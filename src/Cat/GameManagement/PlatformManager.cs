/*
 * Keeps one platform manager alive across scenes. Once the local user is signed in, Update
 * installs a SocialAchievements as AchievementController's platform sink, and OnDestroy removes it
 * only if it is still the one installed. Leaderboard scores go to the platform, and a sent flag is
 * stored in PlayerPrefs when the report succeeds. The main menu calls MainMenuEnabled and
 * MainMenuDisabled to load, show and hide the ads banner, unless the save hides ads.
 */
using Cat.GameManagement.NecroApp;
using UnityEngine;

namespace Cat.GameManagement
{
    /// <summary>
    /// The platform side of the game: the save, the signed-in user's achievements and leaderboard,
    /// and the main menu's banner ad.
    /// </summary>
    public class PlatformManager : Singleton<PlatformManager>
    {
        private const string LeaderboardId = "best_time";

        public readonly PlatformSaveLoad PlatformSaveLoad = new PlatformSaveLoad();

        private bool _bannerLoaded;

        private SocialAchievements _achievements;

        public bool Authenticated
        {
            get { return Social.localUser.authenticated; }
        }

        protected override void SingletonAwake()
        {
            // Kept across scene loads, so the save and the banner state last for the whole
            // session.
            DontDestroyOnLoad(gameObject);
        }

        // Achievements queue until the local user has signed in.
        private void Update()
        {
            if (AchievementController.PlatformAchievement == null && Authenticated)
            {
                _achievements = new SocialAchievements();
                AchievementController.PlatformAchievement = _achievements;
            }
        }

        protected override void OnDestroy()
        {
            // A sink installed by someone else in the meantime is left in place; only this
            // manager's own one is cleared.
            if (_achievements != null && AchievementController.PlatformAchievement == _achievements)
                AchievementController.PlatformAchievement = null;
            base.OnDestroy();
        }

        // The play time in seconds goes to the leaderboard in milliseconds.
        public void SaveLeaderboardScore(float playTime)
        {
            // Example: 12.345 s becomes 12345; the cast drops any fraction of a millisecond.
            Social.ReportScore((long)(playTime * 1000f), LeaderboardId, success =>
            {
                if (success)
                {
                    PlayerPrefs.SetInt("SentLeaderboard", 1);
                    PlayerPrefs.Save();
                }
            });
        }

        public void MainMenuEnabled()
        {
            if (Singleton<ApplicationManager>.instance.SaveData.hideAdds)
                return;
            // The first call loads the banner, and later calls show the one already loaded.
            if (_bannerLoaded)
            {
                Singleton<AddsManager>.instance.showBanner();
            }
            else
            {
                Singleton<AddsManager>.instance.loadBanner();
                _bannerLoaded = true;
            }
        }

        public void MainMenuDisabled()
        {
            // Skipped when the ads manager no longer exists.
            if (_bannerLoaded && !Singleton<AddsManager>.IsNull())
                Singleton<AddsManager>.instance.hideBanner();
        }
    }
}
