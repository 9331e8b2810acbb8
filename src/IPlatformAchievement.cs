/// <summary>
/// Sink for unlocking achievements on the platform, singly or in batches.
/// </summary>
public interface IPlatformAchievement
{
	void Unlock(AchievementController.NecroAchievement achievement);
	void Unlock(AchievementController.NecroAchievement[] achievements);
}
