/*
 * Represents one uploaded data file as a table row, keyed by its upload file ID and tied to an
 * upload job, with a file name and an upload progress kept as text. Each setter returns early on
 * an equal value and otherwise stores it and calls OnPropertyChanged. IsULComplete has no field of
 * its own: it is computed from the progress text, so the progress setter raises its change notice
 * too.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class GameDataFileModel : BaseTableItemModel
    {
        private uint _UploadFileID;
        private uint _UploadJobID;
        private string _FileName;
        private string _ULProgress;

        /// <summary>
        /// The key is built by passing the property name as a string literal to FormatKey. Because
        /// it is not nameof, renaming UploadFileID would not update this string.
        /// </summary>
        public override string RowKey
        {
            get
            {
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
        /// The column carries a percentage, but the value is kept as a string, so every test on it,
        /// including completion, is a text comparison rather than a numeric one.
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
                // IsULComplete has no setter and depends only on ULProgress, so this is the one
                // place its change can be announced; without this line, listeners would never
                // learn that completion flipped.
                this.OnPropertyChanged(nameof(IsULComplete));
            }
        }

        public bool IsULComplete
        {
            get
            {
                // Completion is an exact ordinal match. "100" gives true, while null, "99",
                // "100.0" or " 100" all give false.
                return ULProgress == "100";
            }
        }

    }
}
