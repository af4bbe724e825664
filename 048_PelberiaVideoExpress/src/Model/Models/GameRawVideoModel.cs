/*
 * Summarises one raw video upload job for a game. It holds job and game IDs, upload date, quality
 * and source text, counts of files, MP4s and encoder files, total size in gigabytes, the angle and
 * the team name. It repeats most of VideoModel's columns, but derives from BaseTableItemModel
 * directly and has no AngleIndex. Each setter returns early when the value is unchanged and
 * otherwise stores it and calls OnPropertyChanged with the property name. The row key comes from
 * UploadJobID.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class GameRawVideoModel : BaseTableItemModel
    {
        private int _UploadJobID;
        private int _GameID;
        private string _UploadDate;
        private string _Quality;
        private string _Source;
        private int _TotalFiles;
        private double _TotalGB;
        private int _TotalMP4s;
        private int _EncoderFiles;
        private string _Angle;
        private string _TeamName;

        public override string RowKey
        {
            get
            {
                // The key name is a string literal given to FormatKey, so a rename of UploadJobID
                // would leave it pointing at the old name.
                return this.FormatKey("UploadJobID");
            }
        }

        [DataColumnName("iUploadJobID")]
        public int UploadJobID
        {
            get
            {
                return this._UploadJobID;
            }
            set
            {
                if (this._UploadJobID == value)
                    return;
                this._UploadJobID = value;
                this.OnPropertyChanged(nameof(UploadJobID));
            }
        }

        /// <summary>
        /// GameID ties the job to its game but plays no part in RowKey here.
        /// </summary>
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

        /// <summary>
        /// The upload date stays as text; it is neither parsed nor validated.
        /// </summary>
        [DataColumnName("strUploadDate")]
        public string UploadDate
        {
            get
            {
                return this._UploadDate;
            }
            set
            {
                if (!(this._UploadDate != value))
                    return;
                this._UploadDate = value;
                this.OnPropertyChanged(nameof(UploadDate));
            }
        }

        /// <summary>
        /// Quality and Source are free text, and no set of allowed values is enforced in this
        /// model.
        /// </summary>
        [DataColumnName("strQuality")]
        public string Quality
        {
            get
            {
                return this._Quality;
            }
            set
            {
                if (!(this._Quality != value))
                    return;
                this._Quality = value;
                this.OnPropertyChanged(nameof(Quality));
            }
        }

        [DataColumnName("strSource")]
        public string Source
        {
            get
            {
                return this._Source;
            }
            set
            {
                if (!(this._Source != value))
                    return;
                this._Source = value;
                this.OnPropertyChanged(nameof(Source));
            }
        }

        /// <summary>
        /// TotalFiles, TotalMP4s and EncoderFiles are independent counters. Nothing here checks
        /// that the MP4 or encoder counts stay within TotalFiles or are non-negative.
        /// </summary>
        [DataColumnName("iTotalFiles")]
        public int TotalFiles
        {
            get
            {
                return this._TotalFiles;
            }
            set
            {
                if (this._TotalFiles == value)
                    return;
                this._TotalFiles = value;
                this.OnPropertyChanged(nameof(TotalFiles));
            }
        }

        /// <summary>
        /// Size is in gigabytes, held as a double.
        /// </summary>
        [DataColumnName("dTotalGB")]
        public double TotalGB
        {
            get
            {
                return this._TotalGB;
            }
            set
            {
                // Uses exact == on doubles, so any difference, even rounding noise, raises a
                // notice. NaN never equals itself, so assigning NaN notifies every time.
                if (this._TotalGB == value)
                    return;
                this._TotalGB = value;
                this.OnPropertyChanged(nameof(TotalGB));
            }
        }

        [DataColumnName("iTotalMP4s")]
        public int TotalMP4s
        {
            get
            {
                return this._TotalMP4s;
            }
            set
            {
                if (this._TotalMP4s == value)
                    return;
                this._TotalMP4s = value;
                this.OnPropertyChanged(nameof(TotalMP4s));
            }
        }

        [DataColumnName("iEncoderFiles")]
        public int EncoderFiles
        {
            get
            {
                return this._EncoderFiles;
            }
            set
            {
                if (this._EncoderFiles == value)
                    return;
                this._EncoderFiles = value;
                this.OnPropertyChanged(nameof(EncoderFiles));
            }
        }

        /// <summary>
        /// The angle is text here, whereas the file rows carry numeric angle IDs and indexes.
        /// </summary>
        [DataColumnName("strAngle")]
        public string Angle
        {
            get
            {
                return this._Angle;
            }
            set
            {
                if (!(this._Angle != value))
                    return;
                this._Angle = value;
                this.OnPropertyChanged(nameof(Angle));
            }
        }

        /// <summary>
        /// Team name text for the job, set independently of GameModel's team A and B names.
        /// </summary>
        [DataColumnName("strTeamName")]
        public string TeamName
        {
            get
            {
                return this._TeamName;
            }
            set
            {
                if (!(this._TeamName != value))
                    return;
                this._TeamName = value;
                this.OnPropertyChanged(nameof(TeamName));
            }
        }
    }
}
