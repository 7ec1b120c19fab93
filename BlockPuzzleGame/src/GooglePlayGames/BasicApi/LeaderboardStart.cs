namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        /// <summary>
        /// Numbers start at 1, matching the native variant values.
        /// </summary>
        TopScores = 1, // matches type in jni LeaderboardVariant
        PlayerCentered = 2, // matches type in jni LeaderboardVariant
    }
}
