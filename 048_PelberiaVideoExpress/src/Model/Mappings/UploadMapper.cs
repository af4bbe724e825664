/*
 * Turns stored upload records into UploadItem rows for display: ids are narrowed to int, dates
 * become strings in the caller's time zone and status fields become text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Serilog;
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    /// <summary>
    /// Provides converions from Upload to UploadItem objects.
    /// </summary>
    public static class UploadMapper
    {
        /// <summary>
        /// ULProgress and RipProgress read "Complete" only for a complete upload. ULSpeed is filled
        /// only for a complete upload with a positive bitrate, rounded to two places with a dot
        /// separator, so 3.14159 gives "3.14".
        /// </summary>
        public static UploadItem ToUploadItem(this Upload upload, TimeZoneInfo timeZone)
        {
            // Dates are treated as UTC and shown in timeZone. The escaped slashes stay literal
            // rather than becoming the culture's date separator, and a missing EndDate shows as an
            // empty string.
            return new UploadItem()
            {
                UploadJobID = (int)upload.Id,
                CustomerID = (int)upload.CustomerId,
                GameID = (int)upload.GameId,
                UploadSystem = upload.UploadSystem,
                UploadId = upload.UploadId,
                StartDate = upload.StartDate.ToString("MM\\/dd HH:mm", timeZone),
                EndDate = upload.EndDate?.ToString("MM\\/dd HH:mm", timeZone) ?? "",
                GameDate = upload.GameDate.ToString("MM\\/dd\\/yyyy", timeZone),
                LeagueName = upload.LeagueName,
                GameName = upload.GameName,
                Angles = upload.Angles,
                Path = upload.Path,
                Location = upload.Destination,
                RipFiles = upload.RipFiles,
                ULProgress = upload.IsComplete ? "Complete" : "",
                RipProgress = upload.IsComplete ? "Complete" : "",
                UploadType = upload.IsVideo ? "Video" : "Non-Video",
                ULSpeed = upload.IsComplete && upload.Bitrate > 0 ? Math.Round(upload.Bitrate, 2).ToString(CultureInfo.InvariantCulture) : ""
            };
        }

        /// <summary>
        /// The same time zone is applied to every upload in the sequence.
        /// </summary>
        public static List<UploadItem> ToUploadItems(this IEnumerable<Upload> uploads, TimeZoneInfo timeZone)
        {
            return uploads.Select(upload => upload.ToUploadItem(timeZone)).ToList();
        }
    }
}
