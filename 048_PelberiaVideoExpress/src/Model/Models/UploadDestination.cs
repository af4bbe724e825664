/*
 * A server and path pair that a string converts to implicitly, splitting the text around "/" into
 * the two parts, each tagged with a column name.
 */
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class UploadDestination
    {
        public static implicit operator UploadDestination(string path)
        {
            // When IsNullOrWhiteSpace reports true, the conversion yields null instead of a
            // destination object, so callers must allow for a null Destination.
            if (path.IsNullOrWhiteSpace())
                return null;
            // Server and Path come from BeforeCut and AfterCut applied with the same "/"
            // separator. How text with no "/" or several is split is decided by those extensions.
            return new UploadDestination
            {
                Server = path.BeforeCut("/"),
                Path = path.AfterCut("/"),
            };
        }

        [DataColumnName("strServer")]
        public string Server { get; set; }

        [DataColumnName("strPath")]
        public string Path { get; set; }
    }
}
