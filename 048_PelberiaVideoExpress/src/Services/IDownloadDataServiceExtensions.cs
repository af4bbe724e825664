/*
 * Maps a DownloadConfiguration onto an IDownloadDataService.Create overload chosen by download
 * type. NonGame and Data read UploadJobID.Value, so the ID must be set, while GameRaw passes
 * UploadJobID as it is. GameSegments passes "high" when IsHD is true and "mid" when it is false or
 * null. Any other type returns 0 without calling the service.
 */
using System;
using System.Threading.Tasks;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Services
{
    public static class IDownloadDataServiceExtensions
    {
        public static async Task<int> Create(this IDownloadDataService service, DownloadConfiguration download)
        {
            if (download.Type == DownloadType.NonGame)
                return await service.Create(download.Type, download.GameID, download.UploadJobID.Value);
            if (download.Type == DownloadType.GameRaw)
                return await service.Create(download.Type, download.GameID, download.UploadJobID);
            if (download.Type == DownloadType.Data)
                return await service.Create(download.Type, download.GameID, download.UploadJobID.Value);
            if (download.Type == DownloadType.GameSegments)
                return await service.Create(download.Type, download.GameID,
                    download.IsHD.GetValueOrDefault() ? "high" : "mid");
            return 0;
        }
    }
}
