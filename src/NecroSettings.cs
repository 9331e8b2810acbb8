using System;

/// <summary>
/// Game balance: lives, their recovery, rating and buying offers, and the checkpoints in play order.
/// </summary>
public class NecroSettings
{
	public static readonly NecroSettings SETTINGS = new NecroSettings();

	public ushort InitialLives = 5;

	public bool enableLivesSystem = true;

	// Hours to recover amountToRecover lives.
	public float TimeToRecoverLife = 0.5f;

	public ushort amountToRecover = 1;

	// Each DVDsPerFreeLife DVDs found raise the most lives that come back over time by one.
	public int DVDsPerFreeLife = 4;

	public ushort LivesPerVideo = 3;

	public int LivesCountToCallRatePopup = 10;

	// Progress, in percent, past which the full game is offered.
	public float PercentageToOfferBuyGame = 25f;

	public int[] checkpoints = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

	// Percent of the checkpoints reached up to this one (0 is none).
	public float GetProgress(ushort checkpoint) {
		int reached = 0;
		foreach (int c in checkpoints) {
			if (checkpoint != 0 && c <= checkpoint)
				reached++;
		}
		return reached * 100f / checkpoints.Length;
	}

	public int GetMaxLivesWonFreely(int dvds) {
		return InitialLives + dvds / DVDsPerFreeLife;
	}

	// The video's lives, up to the free maximum; a count already above it stays.
	public ushort AddLives(ushort currentLives, ushort dvds) {
		int lives = Math.Min(currentLives + LivesPerVideo, GetMaxLivesWonFreely(dvds));
		return (ushort)Math.Max(lives, currentLives);
	}
}
