namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Values 1 to 3 match the native variant; do not renumber.
        /// </summary>
        Daily = 1, // This matches the type in jni LeaderboardVariant
        Weekly = 2, // This matches the type in jni LeaderboardVariant
        AllTime = 3, // This matches the type in jni LeaderboardVariant
    }
}
