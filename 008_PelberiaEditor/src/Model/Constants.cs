/*
 * Groups the editor's fixed values by purpose in nested static classes. These cover marker ids,
 * protocol action names, query parameter names, playback durations, stored setting names, unit
 * conversion, file extensions and dialog filters, league ids, slide sizes, per-sport clip metadata
 * keys, skip intervals, and sport names and ids. Most members are static readonly and read at run
 * time; the league ids, skip intervals and sport names and ids are const and compiled into
 * callers. Application.Version and AppVersion read the executing assembly's version on every call,
 * and the dialog filters are built from neighbouring fields when their class initializes.
 */
using System.Reflection;

namespace Pelberia.Editor.Model;

public static class Constants
{
    /// <summary>
    /// Marker id strings; only the trim, cut and start-late field names end in Id, and StartLateId
    /// is the only value that also carries the Id suffix.
    /// </summary>
    public static class TimelineMarkerTypes
    {
        public static readonly string TrimInId = "TrimIn";
        public static readonly string TrimOutId = "TrimOut";
        public static readonly string CutInId = "CutIn";
        public static readonly string CutOutId = "CutOut";
        public static readonly string StartLateId = "StartLateId";
        public static readonly string SlowDownIn = "SlowDownIn";
        public static readonly string SlowDownOut = "SlowDownOut";
    }

    /// <summary>
    /// Names tied to the app's custom protocol: Actions holds the action names and Switches holds
    /// the prefixes.
    /// </summary>
    public static class AppScheme
    {
        public static readonly string ProtocolName = "Synergy Editor protocol";

        public static class Actions
        {
            public static readonly string OpenEdit = "OpenEdit";

            public static readonly string ImportEdit = "ImportEdit";

            public static readonly string CreateTeamSourceEdit = "CreateTeamSourceEdit";

            public static readonly string AppendAssetToEdit = "AppendAssetToEdit";

            public static readonly string OpenLiveGame = "OpenLiveGame";

            public static readonly string AuthRedirect = "AuthRedirect";
        }

        public static class Switches
        {
            public static readonly string FilePath = "--file:";
        }
    }

    /// <summary>
    /// Query parameter names, kept exactly as written, including the casing of iPlayerID and
    /// bFullGame.
    /// </summary>
    public static class WebQuery
    {
        public static readonly string InviteId = "inviteId";

        public static readonly string EditId = "editId";

        public static readonly string ClipId = "clipId";

        public static class TeamSite
        {
            public static readonly string Profile = "profile";

            public static readonly string Url = "url";

            public static readonly string PlayerId = "iPlayerID";

            public static readonly string Title = "title";

            public static readonly string IsFullGame = "bFullGame";

            public static readonly string MaxClips = "maxclips";

            public static readonly string PlaylistId = "playlistId";

            public static readonly string PlaylistOrder = "playlistOrder";
        }

        public static class ClientApp
        {
            public static readonly string File = "file";
        }
    }

    public static class Playback
    {
        /// <summary>
        /// TrimMinimumDuration and CutMinimumDuration share the value 1000 but are separate fields,
        /// so either can change without the other.
        /// </summary>
        public static readonly ulong TrimMinimumDuration = 1000;

        public static readonly ulong CutMinimumDuration = 1000;

        public static readonly ulong SkipFromEndDuration = 4000;

        /// <summary>
        /// This is the only double in the class; arithmetic that mixes it with the ulong fields
        /// converts them to double.
        /// </summary>
        public static readonly double JumpToLiveVideoBeforeEnd = 10000;

        // Don't condense clips less than 3 seconds for now 
        public static readonly ulong CondenseInMinimum = 3000;

        public static readonly ulong CutZoomOutDistance = 3000;
    }

    /// <summary>
    /// Names for stored settings. Most end in a version suffix such as .v5 or .v1, while the print
    /// folder, paper, export location and snapshot names have none. Each is a plain string, so a
    /// value saved under one name is not reached through a renamed one.
    /// </summary>
    public static class Storage
    {
        public static readonly string Credentials = "SynergyEditorCredential.v5";

        public static readonly string LogLevel = "LogLevel.v5";

        public static readonly string AppStoragePath = "AppStoragePath.v5";

        public static readonly string ConfigurationView = "Configuration.View.v6";

        public static readonly string ConfigurationLayout = "Configuration.Layout.v1";

        public static readonly string ConfigurationGridColumns = "Configuration.GridColumns.v1";

        public static readonly string ConfigurationGridVisibilityColumns = "Configuration.GridColumnsVisibility.v1";

        public static readonly string ConfigurationGridCategoryColumnPositions = "Configuration.GridCategoryColumnPositions.v1";

        public static readonly string ConfigurationWindowsPosition = "Configuration.WindowsPosition.v1";

        public static readonly string ConfigurationDefaultViewType = "Configuration.DefaultViewType.v1";

        public static readonly string ConfigurationTagDefinition = "Configuration.TagDefinition.v1";

        public static readonly string ConfigurationDefaultPrintFolder = "Configuration.PrintFolder";

        public static readonly string ConfigurationRootExportLocation = "Configuration.RootExportLocation";

        public static readonly string ConfigurationDefaultPrintPaperSize = "Configuration.PrintPaperSize";

        public static readonly string ConfigurationDefaultPrintPaperLayout = "Configuration.PrintPaperLayout";

        public static readonly string ConfigurationSnapshotFolder = "Configuration.SnapshotFolder";

        public static readonly string ConfigurationGridColumnsSorting = "Configuration.GridColumnsSorting.v1";
    }

    public static class Conversion
    {
        public static readonly string SpeedFormatKph = "kph";

        /// <summary>
        /// Multiply a mph value by this to get kph; for example, 60 mph times 1.609344 gives
        /// 96.56064 kph.
        /// </summary>
        public static readonly double SpeedMphToKph = 1.609344;
    }

    public static class PlayListOptions
    {
        /// <summary>
        /// Holds the same string as ClipMetaDataKeys.Baseball.VeloType, but as a separate literal,
        /// so changing one leaves the other as it was.
        /// </summary>
        public static readonly string[] DataKeys = new string[] { "veloType" };
    }

    public static class Application
    {
        public static string Version
        {
            get
            {
                string version = AppVersion.ToString();
                return version == "0.0.0.0" ? "development" : version.ToString();
            }
        }

        /// <summary>
        /// Parses the full name of the assembly that contains this code and returns its version,
        /// which reflects this assembly and not necessarily the entry executable.
        /// </summary>
        public static System.Version AppVersion
        {
            get
            {
                var tagName = Assembly.GetExecutingAssembly().FullName;
                return new AssemblyName(tagName).Version;
            }
        }

        public static readonly string Name = "SynergyEditor";

        public static uint ImageFileSizeLimit = 2097152;

        public static uint MaxClipCountForSync = 500;

        public static uint MaxClipCount = 10240;
    }

    public static class ExportEdit
    {
        public static readonly string EditFileExtension = ".sstedit";

        public static readonly string FileDescription = "Synergy Edit files";

        /// <summary>
        /// Built from the two fields above when the class first initializes. Static initializers
        /// run in textual order, so this line must stay below them or it would read nulls. The
        /// result is "Synergy Edit files(*.sstedit)|*.sstedit", the description|pattern form that
        /// file dialogs take.
        /// </summary>
        public static readonly string FileDialogFilter = $"{FileDescription}(*{EditFileExtension})|*{EditFileExtension}";
    }

    public static class ImportEditXml
    {
        public static readonly string EditFileExtension = ".xml";

        public static readonly string FileDescription = "XML files";

        /// <summary>
        /// Uses the same construction and ordering rule as the export filter and gives "XML
        /// files(*.xml)|*.xml".
        /// </summary>
        public static readonly string FileDialogFilter = $"{FileDescription}(*{EditFileExtension})|*{EditFileExtension}";
    }

    public static class ExportTaggingTemplate
    {
        public static readonly string TaggingTemplateFileExtension = ".ssttmpl";

        public static readonly string ScCodeWindowFileExtension = ".cwcode2sc";
    }

    /// <summary>
    /// League ids are const, so callers compiled against them hold their own copies of the numbers.
    /// </summary>
    public static class LeagueInformation
    {
        public const uint NbaLeagueID = 1;

        public const uint WnbaLeagueID = 2;

        public const uint NbaSummerLeague = 8;

        public const uint DLeagueID = 10;

        public const uint CollegeWomenId = 6;

        /// <summary>
        /// True only for NbaLeagueID, WnbaLeagueID, DLeagueID and NbaSummerLeague (1, 2, 10 and 8);
        /// any other value, CollegeWomenId 6 included, gives false.
        /// </summary>
        public static bool IsNbaLeague(uint leagueID)
        {
            if (leagueID == NbaLeagueID)
                return true;
            if (leagueID == WnbaLeagueID)
                return true;
            if (leagueID == DLeagueID)
                return true;
            if (leagueID == NbaSummerLeague)
                return true;

            return false;
        }
    }

    public static class CommonTexts
    {
        public static readonly string NotAvailable = "N/A";

        public static readonly string TempEdit = "temp edit";
    }

    /// <summary>
    /// SlideWidth and SlideHeight give a 1280 by 720 area, a 16:9 ratio.
    /// </summary>
    public static class SlideMeasures
    {
        public static readonly int TitleTextSize = 40;

        public static readonly int CommentsTextSize = 30;

        public static readonly float RowSizeMultiplier = 1.2f;

        public static readonly int MarginBetweenTitleAndComments = 40;

        public static readonly int SlideWidth = 1280;

        public static readonly int SlideHeight = 720;
    }

    /// <summary>
    /// Keys into clip metadata. Several strings recur across sports, "period" and "clock" in
    /// Basketball, Hockey and Football and "score" in Baseball and Football, so a key alone does
    /// not tell which sport wrote it.
    /// </summary>
    public static class ClipMetaDataKeys
    {
        public static class Common
        {
            /// <summary>
            /// Common keys mix styles: game_Date, player_Name and team_Name use an underscore,
            /// while isHome and videoQuality are camelCase.
            /// </summary>
            public static readonly string GameDate = "game_Date";

            public static readonly string GameDescription = "game_description";

            public static readonly string ScoreSets = "game_ScoreSets";

            // Editor related

            public static readonly string PlayerName = "player_Name";

            // Basketball/Football
            public static readonly string Team = "team_Name";

            public static readonly string Description = "description";

            public static readonly string Result = "result";

            public static readonly string IsHome = "isHome";

            // Hockey
            public static readonly string VideoQuality = "videoQuality";

            // Only valid for the updated Meta data format.
            public static readonly string VersionKey = "ver";

            /// <summary>
            /// Paired with VersionKey; it is the string "2", not a number, so code checking it
            /// compares strings.
            /// </summary>
            public static readonly string VersionNotLegacy = "2";

            // Only valid for the updated Meta data format.
            // Clip position: used for both position inside the matrix and on the left/right/center of the screen.
            public static readonly string PositionX = "positionX";

            // Clip position: inside matrix only. Valid for vertical axes of the matrix.
            public static readonly string PositionY = "positionY";

            // Only valid for the updated Meta data format.
            // Auto Racing track type, e.g. "R" for road or "O" for oval
            public static readonly string CourtType = "court";
        }

        public static class Basketball
        {
            public static readonly string Period = "period";

            public static readonly string Clock = "clock";

            /// <summary>
            /// The play-by-play entries sit under "pbp" and their enabled flag under the separate
            /// key "pbp_IsEnabled".
            /// </summary>
            public static readonly string PlayByPlays = "pbp";

            public static readonly string IsEnabled = "pbp_IsEnabled";
        }

        public static class Baseball
        {
            public static readonly string Pitcher = "pitcher";

            public static readonly string Hitter = "hitter";

            public static readonly string Inning = "inning";

            public static readonly string Score = "score";

            public static readonly string RunnersOnBase = "runnersOnBase";

            public static readonly string Outs = "outs";

            public static readonly string Count = "count";

            public static readonly string PitchResult = "pitchResult";

            public static readonly string PitchType = "pitchType";

            public static readonly string Velocity = "velocity";

            public static readonly string VeloType = "veloType";

            public static readonly string BipType = "bipType";

            public static readonly string BipResult = "bipResult";

            public static readonly string NonBiPResult = "nonBiPResult";

            /// <summary>
            /// Baseball uses "date" while Common uses "game_Date"; the two are distinct keys.
            /// </summary>
            public static readonly string Date = "date";
        }

        public static class Hockey
        {
            public static readonly string Period = "period";

            public static readonly string Clock = "clock";
        }

        /// <summary>
        /// Person and team keys come in pairs, a base key and the same key with a _Name suffix, for
        /// ballCarrier, kicker, returner, offTeam and defTeam.
        /// </summary>
        public static class Football
        {
            public static readonly string BallCarrier = "ballCarrier";

            public static readonly string BallCarrierName = "ballCarrier_Name";

            public static readonly string Kicker = "kicker";

            public static readonly string KickerName = "kicker_Name";

            public static readonly string Returner = "returner";

            public static readonly string ReturnerName = "returner_Name";

            /// <summary>
            /// Score, DefScore, OffScore and ScoreDifferential are four separate keys, and none is
            /// derived from another here.
            /// </summary>
            public static readonly string Score = "score";

            public static readonly string DefScore = "defScore";

            public static readonly string OffScore = "offScore";

            public static readonly string ScoreDifferential = "scoreDifferential";

            public static readonly string Period = "period";

            public static readonly string Clock = "clock";

            public static readonly string OffTeam = "offTeam";

            public static readonly string OffTeamName = "offTeam_Name";

            public static readonly string DefTeam = "defTeam";

            public static readonly string DefTeamName = "defTeam_Name";

            public static readonly string DrivePlaysCount = "drivePlaysCount";

            public static readonly string DriveStartReason = "driveStartReason";

            public static readonly string DriveEndReason = "driveEndReason";

            public static readonly string Down = "down";

            public static readonly string Distance = "distance";

            public static readonly string PlayStartPosition = "playStartPosition";

            public static readonly string PlayEndPosition = "playEndPosition";

            public static readonly string RunPassOption = "runPassOption";

            public static readonly string PassResult = "passResult";

            public static readonly string Penalty = "penalty";

            public static readonly string PenaltyYards = "penaltyYards";

            public static readonly string ReturnYards = "returnYards";

            public static readonly string KickYards = "kickYards";

            public static readonly string GainLossYards = "gainLossYards";

            public static readonly string GainLossNetYards = "gainLossNetYards";

            public static readonly string Tackle = "tackle";

            public static readonly string TackleAssist = "tackleAssist";

            public static readonly string Sack = "sack";

            public static readonly string OperationTime = "operationTime";

            public static readonly string HangTime = "hangTime";
        }
    }

    /// <summary>
    /// Being const, these numbers are copied into each caller at compile time, so a changed value
    /// reaches only code rebuilt against this class.
    /// </summary>
    public static class SkipIntervals
    {
        /// <summary>
        /// Skip interval value: 1 second
        /// </summary>
        public const int One = 1;

        /// <summary>
        /// Skip interval value: 2 seconds
        /// </summary>
        public const int Two = 2;

        /// <summary>
        /// Skip interval value: 3 seconds
        /// </summary>
        public const int Three = 3;

        /// <summary>
        /// Skip interval value: 5 seconds
        /// </summary>
        public const int Five = 5;

        /// <summary>
        /// Skip interval value: 10 seconds
        /// </summary>
        public const int Ten = 10;

        /// <summary>
        /// Skip interval value: 15 seconds
        /// </summary>
        public const int Fifteen = 15;
    }

    /// <summary>
    /// Display-style names; the value of AutoRacing has a space, "Auto Racing", so the member name
    /// and the string differ.
    /// </summary>
    public static class SportIdentifiers
    {
        /// <summary>
        /// Sport Basketball
        /// </summary>
        public const string Basketball = "Basketball";
        /// <summary>
        /// Sport Baseball
        /// </summary>
        public const string Baseball = "Baseball";
        /// <summary>
        /// Sport Softball
        /// </summary>
        public const string Softball = "Softball";
        /// <summary>
        /// Sport Hockey
        /// </summary>
        public const string Hockey = "Hockey";
        /// <summary>
        /// Sport Football
        /// </summary>
        public const string Football = "Football";
        /// <summary>
        /// Sport Soccer
        /// </summary>
        public const string Soccer = "Soccer";
        /// <summary>
        /// Sport Volleyball
        /// </summary>
        public const string Volleyball = "Volleyball";
        /// <summary>
        /// Sport AutoRacing
        /// </summary>
        public const string AutoRacing = "Auto Racing";

        /// <summary>
        /// Sport Cornhole
        /// </summary>
        public const string Cornhole = "Cornhole";

        /// <summary>
        /// Sport Lacrosse
        /// </summary>
        public const string Lacrosse = "Lacrosse";
    }

    /// <summary>
    /// Covers the same sports as SportIdentifiers but as id strings, except that Lacrosse has two
    /// ids, Lacrosse1 and Lacrosse2, and no single member.
    /// </summary>
    public static class SportIds
    {
        /// <summary>
        /// Sport Basketball
        /// </summary>
        public const string Basketball = "570aaedc46c5d11de0f8c0bc";
        /// <summary>
        /// Sport Baseball
        /// </summary>
        public const string Baseball = "570aaedc46c5d11de0f8c0bd";
        /// <summary>
        /// Sport Softball
        /// </summary>
        public const string Softball = "5e1fac20b57e1521c892accb";
        /// <summary>
        /// Sport Hockey
        /// </summary>
        public const string Hockey = "570aaedc46c5d11de0f8c0bf";
        /// <summary>
        /// Sport Football
        /// </summary>
        public const string Football = "570aaedc46c5d11de0f8c0be";
        /// <summary>
        /// Sport Soccer
        /// </summary>
        public const string Soccer = "570aaedc46c5d11de0f8c0c0";
        /// <summary>
        /// Sport Volleyball
        /// </summary>
        public const string Volleyball = "570aaedc46c5d11de0f8c0c3";
        /// <summary>
        /// Sport AutoRacing
        /// </summary>
        public const string AutoRacing = "570aaedc46c5d11de0f8c0c1";
        /// <summary>
        /// Sport Cornhole
        /// </summary>
        public const string Cornhole = "5fd13dc90260ffb7879b7ef8";

        /// <summary>
        /// Sport Lacrosse, Part 1
        /// </summary>
        public const string Lacrosse1 = "57d6f1425762021398cd3ce4";

        /// <summary>
        /// Sport Lacrosse, Part 2
        /// </summary>
        public const string Lacrosse2 = "57d6f1425762021398cd3ce5";
    }
}
