/*
 * Converts service download-file records into the app's DownloadFile model, singly or as a list in
 * input order.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class DownloadFileMapper
    {
        public static DownloadFile ToDownloadFile(this global::Pelberia.Video.Express.Models.DownloadFile downloadFile)
        {
            // A null FileSize becomes 0, and FileName is used as both LocalName and RemotePath.
            var file = new DownloadFile
            {
                Url = downloadFile.Url,
                FileSize = downloadFile.FileSize ?? 0,
                LocalName = downloadFile.FileName,
                RemotePath = downloadFile.FileName
            };
            return file;
        }

        public static List<DownloadFile> ToDownloadFiles(this IEnumerable<global::Pelberia.Video.Express.Models.DownloadFile> downloadFiles)
        {
            return downloadFiles.Select(ToDownloadFile).ToList();
        }
    }
}
