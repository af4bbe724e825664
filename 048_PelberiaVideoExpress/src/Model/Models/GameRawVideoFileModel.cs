/*
 * Represents one raw video file within an upload job. It is keyed by upload file ID and linked to
 * a job and to a camera angle both by ID and by index, with a file name, progress text and a TV
 * source flag. As in the data file row, progress is kept as text and IsULComplete is computed from
 * it, so setting ULProgress raises notices for both. Other setters return early on equal values
 * and otherwise store the value and call OnPropertyChanged.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class GameRawVideoFileModel : BaseTableItemModel
    {
        private uint _UploadFileID;
        private uint _UploadJobID;
        private uint _AngleID;
        private string _FileName;
        private string _ULProgress;
        private bool _tvSource;
        private uint _AngleIndex;

        public override string RowKey
        {
            get
            {
                // The key name is passed to FormatKey as a string literal, so renaming
                // UploadFileID would not update it.
                return this.FormatKey("UploadFileID");
            }
        }

        [DataColumnName("iUploadFileID")]
        public uint UploadFileID
        {
            get
            {
                return this._UploadFileID;
            }
            set
            {
                if (this._UploadFileID == value)
                    return;
                this._UploadFileID = value;
                this.OnPropertyChanged(nameof(UploadFileID));
            }
        }

        [DataColumnName("iUploadJobID")]
        public uint UploadJobID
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
        /// AngleID and AngleIndex are separate values, one an identifier and one a position. Both
        /// are uint here, whereas VideoModel and the upload configurations use int for the angle
        /// index.
        /// </summary>
        [DataColumnName("iAngleID")]
        public uint AngleID
        {
            get
            {
                return this._AngleID;
            }
            set
            {
                if (this._AngleID == value)
                    return;
                this._AngleID = value;
                this.OnPropertyChanged(nameof(AngleID));
            }
        }

        [DataColumnName("strFileName")]
        public string FileName
        {
            get
            {
                return this._FileName;
            }
            set
            {
                if (!(this._FileName != value))
                    return;
                this._FileName = value;
                this.OnPropertyChanged(nameof(FileName));
            }
        }

        /// <summary>
        /// Kept as text even though the column name says percent, so completion and any comparison
        /// work on the string form.
        /// </summary>
        [DataColumnName("iFileProgressPercent")]
        public string ULProgress
        {
            get
            {
                return this._ULProgress;
            }
            set
            {
                if (!(this._ULProgress != value))
                    return;
                this._ULProgress = value;
                this.OnPropertyChanged(nameof(ULProgress));
                // IsULComplete has no setter of its own, so its notice must be raised here or
                // listeners would miss a change in completion.
                this.OnPropertyChanged(nameof(IsULComplete));
            }
        }

        /// <summary>
        /// False until the bTVSource column or code sets it.
        /// </summary>
        [DataColumnName("bTVSource")]
        public bool TVSource
        {
            get
            {
                return this._tvSource;
            }
            set
            {
                if (this._tvSource == value)
                    return;
                this._tvSource = value;
                this.OnPropertyChanged(nameof(TVSource));
            }
        }

        public bool IsULComplete
        {
            get
            {
                // Exact ordinal match on "100": null, "99" or "100.0" give false.
                return ULProgress == "100";
            }
        }


        /// <summary>
        /// Unsigned. Moving it to or from the int-typed AngleIndex on UploadConfiguration,
        /// UploadAngleConfiguration or VideoModel needs an explicit cast.
        /// </summary>
        [DataColumnName("iAngleIndex")]
        public uint AngleIndex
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
