namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Every event tracked to a player has a visibility state. For more information on
    /// how to use this status, see the Google+ Games "Events" section of
    /// https://developers.google.com/games/services/android/events.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Numbers start at 1; no zero value is defined.
        /// </summary>
        Hidden = 1,
        Revealed = 2
    }
}
