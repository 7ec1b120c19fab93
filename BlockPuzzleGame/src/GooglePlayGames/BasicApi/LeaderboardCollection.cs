namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardCollection
    {
        /// <summary>
        /// Numbers start at 1, matching the native variant values.
        /// </summary>
        Public = 1, // matches type in jni LeaderboardVariant
        Social = 2, // matches type in jni LeaderboardVariant
    }
}
