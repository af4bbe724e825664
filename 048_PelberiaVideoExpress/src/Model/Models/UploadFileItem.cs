/*
 * Bindable row for a file the upload service already knows, with column names Id, UploadId, Name
 * and Size. SetProgress matches these rows to file jobs by UploadFileID and treats Size as the
 * bytes already uploaded.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class UploadFileItem : BaseTableItemModel
    {
        private int _UploadJobID;
        private int _UploadFileID;
        private string _FileName;
        private long _Size;

        [DataColumnName("UploadId")]
        public int UploadJobID
        {
            get
            {
                return _UploadJobID;
            }
            set
            {
                // Each setter stores the value and raises OnPropertyChanged only when the value
                // changes, so reassigning the same value sends no notification.
                if (_UploadJobID != value)
                {
                    _UploadJobID = value;
                    OnPropertyChanged(nameof(UploadJobID));
                }
            }
        }

        [DataColumnName("Id")]
        public int UploadFileID
        {
            get
            {
                return _UploadFileID;
            }
            set
            {
                if (_UploadFileID != value)
                {
                    _UploadFileID = value;
                    OnPropertyChanged(nameof(UploadFileID));
                }
            }
        }

        [DataColumnName("Name")]
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                if (_FileName != value)
                {
                    _FileName = value;
                    OnPropertyChanged(nameof(FileName));
                }
            }
        }

        [DataColumnName("Size")]
        public long Size
        {
            get
            {
                return _Size;
            }
            set
            {
                if (_Size != value)
                {
                    _Size = value;
                    OnPropertyChanged(nameof(Size));
                }
            }
        }

        /// <summary>
        /// The key comes from UploadFileID alone, so items with equal IDs share a key.
        /// </summary>
        public override string RowKey => FormatKey(nameof(UploadFileID));

        public override string ToString()
        {
            // For example, job 12, file 7 and name a.mp4 print as "12 - 7 - a.mp4".
            return UploadJobID + " - " + UploadFileID + " - " + FileName;
        }
    }
}
