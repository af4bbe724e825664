/*
 * Describes an upload job's video row: job and game IDs, upload date, quality and source text,
 * file counts, total gigabytes, angle text, team name and an angle index. GameVideoModel derives
 * from it and replaces its UploadJobID-based key with one built from GameID. Every setter returns
 * early when the value matches the stored one, and otherwise stores it and calls OnPropertyChanged
 * with the property name. TotalGB uses a tolerance test instead of ==.
 */
using System;
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public partial class VideoModel : BaseTableItemModel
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
        private int _AngleIndex;

        public override string RowKey
        {
            get
            {
                // The key name is a string literal passed to FormatKey, so renaming UploadJobID
                // would not update it. Subclasses such as GameVideoModel override this key.
                return FormatKey("UploadJobID");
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
        /// GameVideoModel builds its RowKey from this property, so changing its name would affect
        /// that subclass's key too.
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
        /// Kept as text with no parsing or format check.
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
        /// Quality and Source are free text; no allowed values are enforced here.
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
        /// The three file counters are independent. Nothing keeps TotalMP4s or EncoderFiles at or
        /// below TotalFiles.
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
        /// Total size in gigabytes, held as a double.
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
                // Values count as equal only when they differ by less than double.Epsilon, the
                // smallest positive double, so almost any difference, even rounding noise, raises
                // a notice. NaN makes the test false, so assigning NaN always notifies.
                if (Math.Abs(this._TotalGB - value) < double.Epsilon)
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
        /// Angle is free text, separate from the numeric AngleIndex below; nothing here keeps the
        /// two consistent.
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

        /// <summary>
        /// A signed int defaulting to 0, unlike the uint AngleIndex on GameRawVideoFileModel.
        /// </summary>
        [DataColumnName("iAngleIndex")]
        public int AngleIndex
        {
            get
            {
                return this._AngleIndex;
            }
            set
            {
                if (this._AngleIndex == value)
                    return;
                this._AngleIndex = value;
                this.OnPropertyChanged(nameof(AngleIndex));
            }
        }
    }
}
