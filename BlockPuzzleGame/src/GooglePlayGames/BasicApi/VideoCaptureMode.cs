namespace GooglePlayGames.BasicApi
{
    public enum VideoCaptureMode
    {
        /// <summary>
        /// Unknown is -1 so 0 and 1 can match File and Stream.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Video is being captured to a file
        /// Google Play games should save the file
        /// </summary>
        File = 0,

        /// <summary>
        /// Video is being captured in a stream,
        /// </summary>
        Stream = 1
    }
}
