namespace LanvaLix.Notification
{
    /// <summary>
    /// An enumeration defining types of conference schedule reports
    /// </summary>
    public enum ConferenceScheduleReportType
    {
        /// <summary>
        /// Conference schedule with games requiring upload and no video uploaded.
        /// </summary>
        NonUploaded = 0,

        /// <summary>
        /// Conference schedule with uploaded games only
        /// </summary>
        Uploaded = 1,

        /// <summary>
        /// Conference schedule with all games
        /// </summary>
        AllGames = 2
    }
}
