/*
 * Holds two enums. ApplicationId identifies client applications by explicit number, and
 * PermissionType names read or read-write access.
 */
namespace LanvaLix.Config
{
    public enum ApplicationId
    {
        /// <summary>
        /// Advanced Tagging Report
        /// </summary>
        AdvancedTaggingReport = 0,
        PelberiaEditor = 1,
        BaseballClient = 2,
        Sport = 3,
        BaseballTeamLogger = 4,
        /// <summary>
        /// Numbers 5 and 8 match no member, so each value here is written out explicitly.
        /// </summary>
        BasketballTeamSite = 6,
        WebOps = 7,
        BasketballLoggerClient = 9,

        /// <summary>
        /// TV-Logger Dashboard Web App
        /// </summary>
        LoggerDashboard = 10,
        OpsLogger = 11,

        MobileClient = 12
    }
    /// <summary>
    /// Values are implicit: Read is 0 and ReadWrite is 1.
    /// </summary>
    public enum PermissionType
    {
        Read,
        ReadWrite
    }
}
