/*
 * Data row for an uploaded file that maps each property to its database column and keys the row on
 * UploadFileID.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class UploadFileDTO : BaseTableItemModel
    {
        [DataColumnName("iUploadFileID")]
        public int UploadFileID { get; set; }
        [DataColumnName("iUploadJobID")]
        public int UploadJobID { get; set; }
        [DataColumnName("strOriginalPath")]
        public string OriginalPath { get; set; }
        /// <summary>
        /// Unsigned here, while UploadFileItem.Size and the UploadFileJob byte counters are signed
        /// long.
        /// </summary>
        [DataColumnName("iFileSize")]
        public ulong FileSize { get; set; }
        [DataColumnName("strFileName")]
        public string FileName { get; set; }

        public override string RowKey => FormatKey(nameof(UploadFileID));

        public override string ToString()
        {
            return OriginalPath;
        }
    }
}
