/*
 * Holds the name and size of a file already known for an upload, each tagged with a column name
 * through DataColumnName; each setter stores the value and calls OnPropertyChanged only when the
 * new value differs from the stored one.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class ExistingUploadFile : BaseModel
    {
        private string _FileName;

        private ulong _FileSize;
        
        [DataColumnName("strFileName")]
        public string FileName { get => _FileName;
            set
            {
                if (_FileName == value)
                    return;
                _FileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }
        
        /// <summary>
        /// The size is a ulong, so it cannot hold a negative value, and it defaults to 0 until set.
        /// </summary>
        [DataColumnName("iFileSize")]
        public ulong FileSize { get => _FileSize;
            set
            {
                if (_FileSize == value)
                    return;
                _FileSize = value;
                OnPropertyChanged(nameof(FileSize));
            }
        }
    }
}
