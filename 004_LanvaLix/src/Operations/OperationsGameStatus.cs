/*
 * Lists a game's operations status codes with explicit numbers that have gaps. Many names end in
 * _Hidden. ViewAllHiddenGames is an ordinary member among them, without that suffix.
 */
using System.Linq;

namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining operations game status
    /// Migrated from CHQA Automation Project
    /// </summary>
    public enum OperationsGameStatus
    {
        /// <summary>
        /// Numbering starts at 1 and skips 3, so no member is zero. A default OperationsGameStatus
        /// therefore matches no name.
        /// </summary>
        InProgress = 1,
        Over = 2,
        Future = 4,
        /// <summary>
        /// The number 6 between NotLogged and the next value is unused.
        /// </summary>
        NotLogged = 5,
        NeedToDownload_Hidden = 7,
        NeedToDownload_ACB_Hidden = 8,
        NeedToDownload_Bittorrent_Hidden = 9,
        NeedToDownload_LegaAItaly_Hidden = 10,
        UnassignedGameonDreambox_Hidden = 11,
        NeedtoGenerateTSFile_Hidden = 12,
        NeedtoGeneratePIVideo_Hidden = 13,
        HiddenGame_Hidden = 14,
        Issues_NeedtoInvestigate_Hidden = 15,
        ReadyToPILog_Hidden = 16,
        ConvertingtoSmooth_Hidden = 17,
        /// <summary>
        /// This is a value of its own, not a flag combining the _Hidden members; they are plain
        /// sequential numbers, not bits.
        /// </summary>
        ViewAllHiddenGames = 18,
        CreatingHyperAsset_Hidden = 19,
        Recutting_Hidden = 20,
        Over_MissingGameTime = 21,
        ReadytoP1Log_onStorageServer_Hidden = 22,
        ReadyforGameFixer = 23,
        FutureBroadcast_Hidden = 24,
        FutureUpload_Hidden = 25,
        AutoImported_Hidden = 26,
        Phase2NotPossible = 27,
        /// <summary>
        /// Values jump from 27 to 38, so 28 through 37 match no member.
        /// </summary>
        NotAvailable = 38,
        NotAvailable_Hidden = 39,
        Issues_LoggingMaxTimeExpired_Hidden = 40,
        GameNotAvailable_CameraMalfunction = 41,
        Phase0Issues_Hidden = 42,
        Phase2Issues_Hidden = 43,
        Phase1Issues_Hidden = 44,
        TVCollegeWomen_Hidden = 45,
        Abandoned_Hidden = 46,
        BeingFixed_Hidden = 47,
        CopyingToEncoder_Hidden = 48,
        /// <summary>
        /// The number 49 is skipped, so Postponed_Hidden takes 50.
        /// </summary>
        Postponed_Hidden = 50,
        ReadytoP0QA_Hidden = 51,
        Play_by_playUnavailable = 52,
        GameNotAvailable_WeatherCancellation = 53,
        Postponed_Weather = 54,
        Over_Hidden = 55,
        GameNotAvailable_NoGameFootage = 56,
        GameNotAvailable_Forfeit = 57
    }
}
