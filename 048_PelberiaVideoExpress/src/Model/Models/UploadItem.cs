/*
 * Bindable row for one game upload of a customer, with game and league details, rip and upload
 * progress text, destination and angles, each mapped to a data column. Every column setter raises
 * a change notification only when its value changes. ToUploadJob in UploadExtensions copies
 * UploadJobID, GameID, LeagueName, Location, Path, RipFiles, UploadSystem and UploadId from this
 * row into a new UploadJob.
 */
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress.Model.Models.Attributes;
using System.Collections.ObjectModel;

namespace Pelberia.VideoExpress.Model.Models
{
    public class UploadItem : BaseTableItemModel
    {
        private int _CustomerID;
        private int _UploadJobID;
        private int _GameID;
        private string _StartDate;
        private string _EndDate;
        private string _LeagueName;
        private string _GameDate;
        private string _GameName;
        private string _RipProgress;
        private string _ULProgress;
        private string _ULSpeed;
        private string _Location;
        private string _Path;
        private string _Angles;
        private string _UploadType;

        /// <summary>
        /// The key combines CustomerID, UploadJobID and GameID, so a row is identified by all three
        /// together.
        /// </summary>
        public override string RowKey => FormatKey(nameof(CustomerID), nameof(UploadJobID), nameof(GameID));

        public override string ToString()
        {
            // Customer 5 with game name X shows as "5 - X"; a null GameName leaves "5 - ".
            return CustomerID + " - " + GameName;
        }

        [DataColumnName("iCustomerID")]
        public int CustomerID
        {
            get
            {
                return _CustomerID;
            }
            set
            {
                // The comparison means reassigning the same value raises no OnPropertyChanged;
                // every column setter below follows this pattern.
                if (_CustomerID != value)
                {
                    _CustomerID = value;
                    OnPropertyChanged(nameof(CustomerID));
                }
            }
        }

        [DataColumnName("iUploadJobID")]
        public int UploadJobID
        {
            get
            {
                return _UploadJobID;
            }
            set
            {
                if (_UploadJobID != value)
                {
                    _UploadJobID = value;
                    OnPropertyChanged(nameof(UploadJobID));
                }
            }
        }

        [DataColumnName("iGameID")]
        public int GameID
        {
            get
            {
                return _GameID;
            }
            set
            {
                if (_GameID != value)
                {
                    _GameID = value;
                    OnPropertyChanged(nameof(GameID));
                }
            }
        }

        /// <summary>
        /// Dates are held as the strings read from the column; nothing here parses or checks them.
        /// </summary>
        [DataColumnName("strStartDate")]
        public string StartDate
        {
            get
            {
                return _StartDate;
            }
            set
            {
                if (_StartDate != value)
                {
                    _StartDate = value;
                    OnPropertyChanged(nameof(StartDate));
                }
            }
        }

        [DataColumnName("strEndDate")]
        public string EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                if (_EndDate != value)
                {
                    _EndDate = value;
                    OnPropertyChanged(nameof(EndDate));
                }
            }
        }

        [DataColumnName("strLeague")]
        public string LeagueName
        {
            get
            {
                return _LeagueName;
            }
            set
            {
                // ToUploadJob copies this name onto the UploadJob.
                if (_LeagueName != value)
                {
                    _LeagueName = value;
                    OnPropertyChanged(nameof(LeagueName));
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

        /// <summary>
        /// Progress is plain text here, separate from the numeric percents that UploadJob computes.
        /// </summary>
        [DataColumnName("strRipProgress")]
        public string RipProgress
        {
            get
            {
                return _RipProgress;
            }
            set
            {
                if (_RipProgress != value)
                {
                    _RipProgress = value;
                    OnPropertyChanged(nameof(RipProgress));
                }
            }
        }

        [DataColumnName("strULProgress")]
        public string ULProgress
        {
            get
            {
                return _ULProgress;
            }
            set
            {
                if (_ULProgress != value)
                {
                    _ULProgress = value;
                    OnPropertyChanged(nameof(ULProgress));
                    // IsULComplete is derived from ULProgress and has no setter, so its change is
                    // announced here; without this, a binding to IsULComplete would not refresh.
                    OnPropertyChanged(nameof(IsULComplete));
                }
            }
        }

        public bool IsULComplete
        {
            get
            {
                // Exact, case-sensitive match: "complete", "Complete " or null all give false.
                return (ULProgress == "Complete");
            }
        }

        [DataColumnName("strULSpeed")]
        public string ULSpeed
        {
            get
            {
                return _ULSpeed;
            }
            set
            {
                if (_ULSpeed != value)
                {
                    _ULSpeed = value;
                    OnPropertyChanged(nameof(ULSpeed));
                }
            }
        }

        [DataColumnName("strLocation")]
        public string Location
        {
            get
            {
                return _Location;
            }
            set
            {
                if (_Location != value)
                {
                    // ToUploadJob uses Location as UploadDestination.Server and Path as
                    // UploadDestination.Path.
                    _Location = value;
                    OnPropertyChanged(nameof(Location));
                }
            }
        }

        [DataColumnName("strPath")]
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                if (_Path != value)
                {
                    _Path = value;
                    OnPropertyChanged(nameof(Path));
                }
            }
        }

        [DataColumnName("strAngles")]
        public string Angles
        {
            get
            {
                return _Angles;
            }
            set
            {
                if (_Angles != value)
                {
                    // Angles stays a single string; nothing here splits it into separate angle
                    // values.
                    _Angles = value;
                    OnPropertyChanged(nameof(Angles));
                }
            }
        }

        [DataColumnName("strULType")]
        public string UploadType
        {
            get
            {
                return _UploadType;
            }
            set
            {
                if (_UploadType != value)
                {
                    _UploadType = value;
                    OnPropertyChanged(nameof(UploadType));
                }
            }
        }

        /// <summary>
        /// Created once per item, and the property has no setter, so bindings keep one instance
        /// while callers add or clear its contents.
        /// </summary>
        ObservableCollection<string> _NotAvailableFilePaths = new ObservableCollection<string>();
        public ObservableCollection<string> NotAvailableFilePaths => _NotAvailableFilePaths;

        // used to trigger ripping
        [DataColumnName("bRip")]
        public bool RipFiles { get; set; }
        /// <summary>
        /// UploadSystem and UploadId, like RipFiles above, have no change notification, and these
        /// two carry no column attribute.
        /// </summary>
        public UploadSystem UploadSystem { get; set; }
        public string UploadId { get; set; }
    }
}
