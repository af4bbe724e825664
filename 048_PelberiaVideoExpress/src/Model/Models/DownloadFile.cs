/*
 * Holds one remote file's metadata: four properties tied to data columns by attribute, plus an
 * optional byte range and a delegate that produces the URL when asked.
 */
namespace Pelberia.VideoExpress.Model.Models {
    using Attributes;

    public class DownloadFile {
        [DataColumnName("strUrl")]
        public string Url { get; set; }

        [DataColumnName("iFileSize")]
        public long FileSize { get; set; }

        [DataColumnName("strLocalName")]
        public string LocalName { get; set; }

        [DataColumnName("strFileName")]
        public string RemotePath { get; set; }

        public (long? start, long? end) Range { get; set; }

        public System.Func<string> GetUrl { get; set; }

        public override string ToString() {
            // A null GetUrl leaves the third slot of the text empty.
            return string.Format("{0} ({1} / {2})", this.LocalName, this.FileSize, this.GetUrl?.Invoke());
        }
    }
}
