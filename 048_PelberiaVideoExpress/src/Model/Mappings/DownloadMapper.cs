using CalsaNix;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Serilog;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Models.Attributes;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class DownloadMapper
    {
        public static DownloadItemModel ToDownloadItemModel(this global::Pelberia.Video.Express.Models.Download download, TimeZoneInfo timeZone)
        {
            // A null UploadJobId becomes 0 and a null EndDate an empty string. An escaped slash in
            // a .NET custom date pattern is a literal '/', not the culture's date separator.
            // DLSpeed is filled only for finished downloads with a positive bitrate, rounded to
            // two decimals in invariant culture, e.g. 12.3456 gives "12.35".
            var item = new DownloadItemModel
            {
                DownloadJobID = (int)download.Id,
                CustomerID = (int)download.CustomerId,
                UploadJobID = (int?)download.UploadJobId ?? 0,
                GameID = (int)download.GameId,
                StartDate = download.StartDate.ToString("MM\\/dd HH:mm", timeZone),
                EndDate = download.EndDate?.ToString("MM\\/dd HH:mm", timeZone) ?? "",
                LeagueName = download.LeagueName,
                GameName = download.GameName,
                GameDate = download.GameDate.ToString("MM\\/dd\\/yyyy", timeZone),
                Profile = download.Profile,
                Location = download.Destination,
                Type = ToDownloadType(download.Type),
                TypeName = download.TypeName,
                DLProgress = GetDownloadProgress(download.Status),
                DLSpeed = download.Status == global::Pelberia.Video.Express.Models.DownloadStatus.Done && download.Bitrate > 0 ? Math.Round(download.Bitrate, 2).ToString(CultureInfo.InvariantCulture) : "",
                Angles = download.Angles,
                UploadType = download.IsVideo ? "Video" : "Non-Video"
            };

            return item;
        }

        public static List<DownloadItemModel> ToDownloadItemModels(this IEnumerable<global::Pelberia.Video.Express.Models.Download> downloads, TimeZoneInfo timeZone)
        {
            return downloads.Select(download => download.ToDownloadItemModel(timeZone)).ToList();
        }

        /// <summary>
        /// Only Loading, Scheduled and Done get a label; every other status shows as an empty
        /// string.
        /// </summary>
        private static string GetDownloadProgress(global::Pelberia.Video.Express.Models.DownloadStatus status)
        {
            switch (status)
            {
                case global::Pelberia.Video.Express.Models.DownloadStatus.Loading:
                    return "Loading...";
                case global::Pelberia.Video.Express.Models.DownloadStatus.Scheduled:
                    return "Scheduled...";
                case global::Pelberia.Video.Express.Models.DownloadStatus.Done:
                    return "Complete";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Maps member by member rather than casting, so the two enums need not share numeric
        /// values. Any unlisted value throws ArgumentOutOfRangeException.
        /// </summary>
        private static DownloadType ToDownloadType(this global::Pelberia.Video.Express.Models.DownloadType type)
        {
            switch (type)
            {
                case global::Pelberia.Video.Express.Models.DownloadType.None:
                    return DownloadType.None;
                case global::Pelberia.Video.Express.Models.DownloadType.GameRaw:
                    return DownloadType.GameRaw;
                case global::Pelberia.Video.Express.Models.DownloadType.GameSegments:
                    return DownloadType.GameSegments;
                case global::Pelberia.Video.Express.Models.DownloadType.Data:
                    return DownloadType.Data;
                case global::Pelberia.Video.Express.Models.DownloadType.NonGame:
                    return DownloadType.NonGame;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, $"Unknown download type: {type}");
            }
        }
    }
}
