namespace Cat.GameManagement
{
	// What a paid purchase or a watched video delivers.
	public interface IPurchaseStore
	{
		void SimpleBuyLifes(int lives);
		void RemoveForcedAds(int lives);
		void TemporaryInifnityLife();
		void InfinityLife();
		void WatchVideo();
	}
}
