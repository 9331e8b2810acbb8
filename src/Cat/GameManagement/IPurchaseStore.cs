namespace Cat.GameManagement
{
    /// <summary>
    /// What a paid purchase or a watched video delivers.
    /// </summary>
    public interface IPurchaseStore
    {
        void SimpleBuyLifes(int lives);
        void RemoveForcedAds(int lives);
        void TemporaryInifnityLife();
        void InfinityLife();
        void WatchVideo();
    }
}
