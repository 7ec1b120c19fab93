namespace BlockPuzzleGame
{
    public static class Constants
    {
        public const string PlayStoreURL = "";
        public const string AmazonStoreURL = "";
        public const string AppStoreURL = "";

#if UNITY_ANDROID
        public const bool isAmazon = false;
#else
        public const bool isAmazon = false;
#endif
    }
}
