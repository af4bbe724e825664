/*
 * Holds permission scope names as string constants, grouped in nested classes by area, along with
 * read-only collections of scopes that are required together. Two names are private and reach
 * callers only inside those collections. The values mix lower-case underscore, title-case
 * underscore and colon-separated styles.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pelberia.Baseball.DataBuilders;

public static partial class DbConstants
{
    public static class Scopes
    {
        public const string SilverOpsAdmin = "silverops_admin";
        public const string Internal = "internal";
        public const string LoggerCore = "logger_core";
        /// <summary>
        /// The 64 in this value matches Leagues.MlbIid, but it is written out as text, so changing
        /// MlbIid does not change the scope.
        /// </summary>
        public const string AllowEditMlb = "allow_league_64";
        public const string OpsStaffer = "ops_staffer";

        public const string Phase1Logger = "baseball_phase_1_logging";
        public const string Phase2Logger = "baseball_phase_2_logging";
        public const string Phase3Logger = "baseball_phase_3_logging";

        public const string LoggingAdmin = "logging_program_admin";

        public const string HangTimeLogger = "hang_time_logging";

        /// <summary>
        /// Private, yet ExternalLogger can use them, because nested classes can read the private
        /// members of the class that contains them.
        /// </summary>
        private const string BaseballClientSite = "Baseball_Client_Site";
        private const string BaseballTeamLogger = "Baseball_Team_Logger";

        public static class ExternalLogger
        {
            public const string Baseball = "external_logger_baseball";
            public const string Softball = "external_logger_softball";

            public const string Sync = "External_Team_Logger_Sync";
            public const string LinkedGames = "External_Team_Logger_Linked_Games";
            public const string ExportData = "External_Team_Logger_Data_File_Export";
            public const string NetworkCameras = "External_Team_Logger_Network_Cameras";
            public const string Shared = "External_Team_Logger_Shared";
            public const string SharedOnlyAccess = "External_Team_Logger_MLB_Customer_Sharing";

            /// <summary>
            /// The ReadOnlyCollection wraps a list that nothing else holds, so the set cannot
            /// change after initialization. Each of these two collections pairs BaseballTeamLogger
            /// with either Baseball or Softball.
            /// </summary>
            public static readonly IReadOnlyCollection<string> BaseballRequiredScopes =
                new ReadOnlyCollection<string>(new List<string>
                {
                    BaseballTeamLogger,
                    Baseball,
                });

            public static readonly IReadOnlyCollection<string> SoftballRequiredScopes =
                new ReadOnlyCollection<string>(new List<string>
                {
                    BaseballTeamLogger,
                    Softball,
                });
        }

        public static class TrackMan
        {
            /// <summary>
            /// The TrackMan scopes use colon-separated values, and the nested classes add the sport
            /// and level as further segments.
            /// </summary>
            public const string Full = "trackman:full";
            public const string OwnTeam = "trackman:own-team";

            public static class Baseball
            {
                public const string College = "trackman:baseball:college";
                public const string JuniorCollege = "trackman:baseball:junior-college";
            }

            public static class Softball
            {
                public const string College = "trackman:softball:college-softball";
                public const string JuniorCollege = "trackman:softball:junior-college";
            }
        }

        /// <summary>
        /// Three separate export scopes; the combined one is its own value and is not built from
        /// the other two.
        /// </summary>
        public const string BaseballClientDataFileExportMultiGame = "Client_App_Data_File_Export_Multi_Game";
        public const string BaseballClientDataFileExportSingleGame = "Client_App_Data_File_Export_Single_Game";
        public const string BaseballClientDataFileExportMultiGameAndSingleGame = "Client_App_Data_File_Export_Multi_Game_Single_Game";

        /// <summary>
        /// Wrapped the same way as the ExternalLogger collections, so casting to a mutable
        /// interface and calling Add throws NotSupportedException.
        /// </summary>
        public static readonly IReadOnlyCollection<string> RequiredInternalLoggerScopes =
            new ReadOnlyCollection<string>(new List<string>
            {
                Internal,
                LoggerCore,
            });

        public static readonly IReadOnlyCollection<string> RequiredUserScopes =
            new ReadOnlyCollection<string>(new List<string>
            {
                BaseballClientSite,
            });

        public const string PitchComExportOwnData = "PitchCom_Export_Own_Data";
        public const string PitchComExportCollegeBaseball = "PitchCom_Export_College_Baseball";
        public const string PitchComArizonaFallLeague = "pitchcom:arizona-fall-league";
    }
}
