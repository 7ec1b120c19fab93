namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The quality level of the capturing video
    /// </summary>
    public enum VideoQualityLevel
    {
        /// <summary>
        /// Unknown is -1; real levels run from 0 upward by quality.
        /// </summary>
        Unknown = -1,
        SD = 0,
        HD = 1,
        XHD = 2,
        FullHD = 3
    }
}
