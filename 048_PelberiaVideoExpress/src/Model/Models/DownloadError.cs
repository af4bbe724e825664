/*
 * Records one download failure: the exception, the method name, the affected job and file, and
 * whether the failure was fatal.
 */
using System;

namespace Pelberia.VideoExpress.Model.Models
{
    public class DownloadError
    {
        public Exception Error { get; set; }
        
        public string Method { get; set; }

        public DownloadJobFile File { get; set; }

        public DownloadJob Job { get; set; }
        
        public bool Fatal { get; set; }
    }
}
