/*
 * Describes one game row: IDs for the game, sub type and league; date and name text; broadcast and
 * upload-completion text; pitch chart flags; and two teams labelled A and B, each with an ID, a
 * name and two kinds of abbreviation. Column-backed properties share one pattern: a backing field
 * and a setter that returns early on an equal value and otherwise stores it and calls
 * OnPropertyChanged with the property name. Two write-only string properties take raw column text
 * during loading and turn it into UploadProgressByAngle and HasDataUploads. Those two are plain
 * auto-properties that raise no change notice. The row key is built from GameID.
 */
using System;
using System.Globalization;
using System.Linq;
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class GameModel : BaseTableItemModel
    {
        private int _GameID;
        private int _GameSubTypeID;
        private int _LeagueID;
        private string _GameDate;
        private string _GameName;
        private string _Broadcast;
        private string _UploadComplete;
        private bool _HasAwayPitchChart;
        private bool _HasHomePitchChart;
        private bool _HasIngestedCharts;
        private int _TeamIDA;
        private int _TeamIDB;
        private string _TeamNameA;
        private string _TeamNameB;
        private string _AbbrShortNameA;
        private string _AbbrShortNameB;
        private string _AbbrA;
        private string _AbbrB;

        /// <summary>
        /// Starts as GameAnglesModel.Empty rather than null. It is replaced as a whole when the
        /// angle progress column is assigned; code that sets it directly skips Parse.
        /// </summary>
        public GameAnglesModel UploadProgressByAngle { get; set; } = GameAnglesModel.Empty;

        public override string RowKey
        {
            get
            {
                // The key name is a string literal passed to FormatKey, so renaming GameID would
                // not change it.
                return this.FormatKey("GameID");
            }
        }

        [DataColumnName("iGameID")]
        public int GameID
        {
            get
            {
                return this._GameID;
            }
            set
            {
                if (this._GameID == value)
                    return;
                this._GameID = value;
                this.OnPropertyChanged(nameof(GameID));
            }
        }

        [DataColumnName("iGameSubTypeID")]
        public int GameSubTypeID
        {
            get
            {
                return this._GameSubTypeID;
            }
            set
            {
                if (this._GameSubTypeID == value)
                    return;
                this._GameSubTypeID = value;
                this.OnPropertyChanged(nameof(GameSubTypeID));
            }
        }

        [DataColumnName("iLeagueID")]
        public int LeagueID
        {
            get
            {
                return this._LeagueID;
            }
            set
            {
                if (this._LeagueID == value)
                    return;
                this._LeagueID = value;
                this.OnPropertyChanged(nameof(LeagueID));
            }
        }

        /// <summary>
        /// The date is kept as raw text; nothing here parses it or checks its format.
        /// </summary>
        [DataColumnName("strGameDate")]
        public string GameDate
        {
            get
            {
                return this._GameDate;
            }
            set
            {
                if (!(this._GameDate != value))
                    return;
                this._GameDate = value;
                this.OnPropertyChanged(nameof(GameDate));
            }
        }

        [DataColumnName("strGameName")]
        public string GameName
        {
            get
            {
                return this._GameName;
            }
            set
            {
                if (!(this._GameName != value))
                    return;
                this._GameName = value;
                this.OnPropertyChanged(nameof(GameName));
            }
        }

        [DataColumnName("strBroadcast")]
        public string Broadcast
        {
            get
            {
                return this._Broadcast;
            }
            set
            {
                if (!(this._Broadcast != value))
                    return;
                this._Broadcast = value;
                this.OnPropertyChanged(nameof(Broadcast));
            }
        }

        /// <summary>
        /// Completion is also kept as text. Unlike the file models, this model derives no boolean
        /// flag from it.
        /// </summary>
        [DataColumnName("strUploadComplete")]
        public string UploadComplete
        {
            get
            {
                return this._UploadComplete;
            }
            set
            {
                if (!(this._UploadComplete != value))
                    return;
                this._UploadComplete = value;
                this.OnPropertyChanged(nameof(UploadComplete));
            }
        }

        /// <summary>
        /// Because Obsolete is set with error true, any source that references this property fails
        /// to compile, so only reflection-based loading can reach the setter. With no getter, the
        /// raw text is not kept after conversion.
        /// </summary>
        [Obsolete("Deserialization only.", true)]
        [DataColumnName("strAngleFilesUploadProgress")]
        public string UploadProgressByAngleAsString
        {
            set
            {
                // Parse's result replaces the whole model. What happens with null or malformed
                // text is decided inside GameAnglesModel.Parse.
                UploadProgressByAngle = GameAnglesModel.Parse(value);
            }
        }

        /// <summary>
        /// Also marked as a compile error for direct use, so only reflection-based loading sets it;
        /// the raw list is discarded once HasDataUploads is derived.
        /// </summary>
        [Obsolete("Deserialization only.", true)]
        [DataColumnName("strUploadStatuses")]
        public string UploadStatusesAsString
        {
            set
            {
                // A null column leaves HasDataUploads at its current value (false on a fresh
                // object) instead of resetting it.
                if (value == null)
                    return;
                // The text is a comma-separated list of status codes. The pieces are not trimmed,
                // so "1, 2" splits into "1" and " 2", with a leading space.
                var statuses = value.Split(',');
                // Takes the int value of UploadType.BoxScoreOrPlayByPlay and formats it with the
                // invariant culture as n. The flag is true only if some piece equals n exactly:
                // "x,n" gives true, while " n" or "n " give false.
                HasDataUploads = statuses.Contains(((int)UploadType.BoxScoreOrPlayByPlay).ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Also settable from code. Its setter raises no change notice, unlike the column-backed
        /// flags.
        /// </summary>
        public bool HasDataUploads { get; set; }

        /// <summary>
        /// The away and home pitch chart flags are separate columns; both stay false until their
        /// columns are read.
        /// </summary>
        [DataColumnName("bAwayPitchChart")]
        public bool HasAwayPitchChart
        {
            get
            {
                return this._HasAwayPitchChart;
            }
            set
            {
                if (this._HasAwayPitchChart == value)
                    return;
                this._HasAwayPitchChart = value;
                this.OnPropertyChanged(nameof(HasAwayPitchChart));
            }
        }

        [DataColumnName("bHomePitchChart")]
        public bool HasHomePitchChart
        {
            get
            {
                return this._HasHomePitchChart;
            }
            set
            {
                if (this._HasHomePitchChart == value)
                    return;
                this._HasHomePitchChart = value;
                this.OnPropertyChanged(nameof(HasHomePitchChart));
            }
        }

        /// <summary>
        /// Set from its own column; nothing here derives it from the away and home pitch chart
        /// flags.
        /// </summary>
        [DataColumnName("bHasIngestedCharts")]
        public bool HasIngestedCharts
        {
            get
            {
                return this._HasIngestedCharts;
            }
            set
            {
                if (this._HasIngestedCharts == value)
                    return;
                this._HasIngestedCharts = value;
                this.OnPropertyChanged(nameof(HasIngestedCharts));
            }
        }

        /// <summary>
        /// Team A and team B values are kept in parallel fields. Nothing here links A or B to home
        /// or away, so IDs, names and abbreviations must be set with the same side letter to stay
        /// paired.
        /// </summary>
        [DataColumnName("iTeamIDA")]
        public int TeamIDA
        {
            get
            {
                return this._TeamIDA;
            }
            set
            {
                if (this._TeamIDA == value)
                    return;
                this._TeamIDA = value;
                this.OnPropertyChanged(nameof(TeamIDA));
            }
        }

        [DataColumnName("iTeamIDB")]
        public int TeamIDB
        {
            get
            {
                return this._TeamIDB;
            }
            set
            {
                if (this._TeamIDB == value)
                    return;
                this._TeamIDB = value;
                this.OnPropertyChanged(nameof(TeamIDB));
            }
        }

        [DataColumnName("strTeamNameA")]
        public string TeamNameA
        {
            get
            {
                return this._TeamNameA;
            }
            set
            {
                if (!(this._TeamNameA != value))
                    return;
                this._TeamNameA = value;
                this.OnPropertyChanged(nameof(TeamNameA));
            }
        }

        [DataColumnName("strTeamNameB")]
        public string TeamNameB
        {
            get
            {
                return this._TeamNameB;
            }
            set
            {
                if (!(this._TeamNameB != value))
                    return;
                this._TeamNameB = value;
                this.OnPropertyChanged(nameof(TeamNameB));
            }
        }

        /// <summary>
        /// Each team carries both a short-name abbreviation and a plain abbreviation, filled from
        /// separate columns and never derived from each other.
        /// </summary>
        [DataColumnName("strAbbrShortNameA")]
        public string AbbrShortNameA
        {
            get
            {
                return this._AbbrShortNameA;
            }
            set
            {
                if (!(this._AbbrShortNameA != value))
                    return;
                this._AbbrShortNameA = value;
                this.OnPropertyChanged(nameof(AbbrShortNameA));
            }
        }

        [DataColumnName("strAbbrShortNameB")]
        public string AbbrShortNameB
        {
            get
            {
                return this._AbbrShortNameB;
            }
            set
            {
                if (!(this._AbbrShortNameB != value))
                    return;
                this._AbbrShortNameB = value;
                this.OnPropertyChanged(nameof(AbbrShortNameB));
            }
        }

        [DataColumnName("strAbbrA")]
        public string AbbrA
        {
            get
            {
                return this._AbbrA;
            }
            set
            {
                if (!(this._AbbrA != value))
                    return;
                this._AbbrA = value;
                this.OnPropertyChanged(nameof(AbbrA));
            }
        }

        [DataColumnName("strAbbrB")]
        public string AbbrB
        {
            get
            {
                return this._AbbrB;
            }
            set
            {
                if (!(this._AbbrB != value))
                    return;
                this._AbbrB = value;
                this.OnPropertyChanged(nameof(AbbrB));
            }
        }

    }
}
