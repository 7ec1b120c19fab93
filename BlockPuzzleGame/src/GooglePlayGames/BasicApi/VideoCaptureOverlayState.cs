namespace GooglePlayGames.BasicApi
{
    public enum VideoCaptureOverlayState
    {
        /// <summary>
        /// Unknown is -1 and no value is 0; the rest follow overlay use order.
        /// </summary>
        Unknown = -1,

        Shown = 1, // The user clicked on the overlay (the UI for video capture)

        Started = 2, // The user clicked on the overlay and then "started" capturing video
        Stopped = 3, // The user clicked on the overlay and then "stopped" the video capture

        Dismissed = 4, // The user clicked on the overlay and then "dismissed" the UI
    }
}
