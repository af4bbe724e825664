/*
 * Bindable game columns for VideoModel. Each setter stores its value and raises OnPropertyChanged
 * only when the value changes. Two status columns also drive boolean flags that are derived from
 * them.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    /// <summary>
    /// The game columns of a video row (league, dates, name, statuses); the rest of the class,
    /// with its key, GameID and UploadJobID, is in VideoModel.cs.
    /// </summary>
    public partial class VideoModel
    {
        private int _LeagueID;
        private string _Date;
        private string _GameDate;
        private string _GameName;
        private string _RawStatus;
        private string _FGStatus;
        private string _UploadedBy;

        [DataColumnName("iLeagueID")]
        public int LeagueID
        {
            get
            {
                return _LeagueID;
            }
            set
            {
                // Skipping equal values means assigning an unchanged value raises no notification;
                // the setters below work the same way.
                if (_LeagueID != value)
                {
                    _LeagueID = value;
                    OnPropertyChanged(nameof(LeagueID));
                }
            }
        }

        /// <summary>
        /// Date and GameDate map to the separate columns strDate and strGameDate and are kept as
        /// unparsed strings.
        /// </summary>
        [DataColumnName("strDate")]
        public string Date
        {
            get
            {
                return _Date;
            }
            set
            {
                if (_Date != value)
                {
                    _Date = value;
                    OnPropertyChanged(nameof(Date));
                }
            }
        }

        [DataColumnName("strGameDate")]
        public string GameDate
        {
            get
            {
                return _GameDate;
            }
            set
            {
                if (_GameDate != value)
                {
                    _GameDate = value;
                    OnPropertyChanged(nameof(GameDate));
                }
            }
        }

        [DataColumnName("strGameName")]
        public string GameName
        {
            get
            {
                return _GameName;
            }
            set
            {
                if (_GameName != value)
                {
                    _GameName = value;
                    OnPropertyChanged(nameof(GameName));
                }
            }
        }

        [DataColumnName("strRawStatus")]
        public string RawStatus
        {
            get
            {
                return _RawStatus;
            }
            set
            {
                if (_RawStatus != value)
                {
                    _RawStatus = value;
                    OnPropertyChanged(nameof(RawStatus));
                    // HasRawUploads has no setter, so its change is raised here together with
                    // RawStatus.
                    OnPropertyChanged(nameof(HasRawUploads));
                }
            }
        }

        public bool HasRawUploads
        {
            get
            {
                // True only for an exact check mark; any other text, an empty string or null gives
                // false. It reads the backing field, which holds the value RawStatus returns.
                return (_RawStatus == "✓");
            }
        }

        [DataColumnName("strFGStatus")]
        public string FGStatus
        {
            get
            {
                return _FGStatus;
            }
            set
            {
                if (_FGStatus != value)
                {
                    _FGStatus = value;
                    OnPropertyChanged(nameof(FGStatus));
                    // Raised with FGStatus for the same reason HasRawUploads is raised with
                    // RawStatus.
                    OnPropertyChanged(nameof(HasFullGameUploads));
                }
            }
        }

        public bool HasFullGameUploads
        {
            get
            {
                // The same exact check-mark match as HasRawUploads, applied to the full-game
                // status.
                return (_FGStatus == "✓");
            }
        }

        [DataColumnName("strUploadedBy")]
        public string UploadedBy
        {
            get
            {
                return _UploadedBy;
            }
            set
            {
                // UploadedBy is plain text with no derived flag.
                if (_UploadedBy != value)
                {
                    _UploadedBy = value;
                    OnPropertyChanged(nameof(UploadedBy));
                }
            }
        }
    }
}
