using UnityEngine;

namespace Cat.GameManagement.NecroApp
{
    /// <summary>
    /// Reports achievements to the signed-in platform; the achievement's name is its id there.
    /// </summary>
    public class SocialAchievements : IPlatformAchievement
    {
        public void Unlock(AchievementController.NecroAchievement achievement)
        {
            string id = achievement.ToString();
            Social.ReportProgress(id, 100.0, success =>
            {
                if (!success)
                    Debug.LogWarning("Achievement not reported: " + id);
            });
        }

        public void Unlock(AchievementController.NecroAchievement[] achievements)
        {
            foreach (AchievementController.NecroAchievement achievement in achievements)
                Unlock(achievement);
        }
    }
}
