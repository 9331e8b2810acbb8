namespace Stores
{
    /// <summary>
    /// Product ids as registered in the app stores.
    /// </summary>
    public static class StoreProducts
    {
        public const string Lives = "necro_lives";
        public const string NoAds = "necro_no_ads";
        public const string TemporaryInfiniteLives = "necro_temporary_infinite_lives";
        public const string InfiniteLives = "necro_infinite_lives";
        public const string FullGame = "necro_full_game";
    }
}
