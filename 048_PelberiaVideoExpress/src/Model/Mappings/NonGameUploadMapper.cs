/*
 * Maps non-game uploads into the general video view model, singly or as a list.
 */
using CalsaNix;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Serilog;
using System.Linq;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Models.Attributes;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class NonGameUploadMapper
    {
        public static VideoModel ToVideoModel(this global::Pelberia.Video.Express.Models.NonGameUpload upload, TimeZoneInfo timeZone)
        {
            // A null upload maps to null, and ToVideoModels keeps it in place.
            if (upload == null)
                return null;

            // The uploader is shown as first and last name joined by a space, and UploadedBy is
            // dereferenced directly. Date and GameDate both come from the upload date, and
            // GameName takes the upload's Name.
            return new VideoModel
            {
                UploadJobID = (int)upload.UploadJobId,
                GameID = (int)upload.GameId,
                LeagueID = (int)upload.LeagueId,
                GameName = upload.Name,
                UploadedBy = $"{upload.UploadedBy.FirstName} {upload.UploadedBy.LastName}",
                Date = upload.Date.ToString("yyyy\\/MM\\/dd", timeZone),
                GameDate = upload.Date.ToString("yyyy\\/MM\\/dd", timeZone),
            };
        }

        public static List<VideoModel> ToVideoModels(this List<global::Pelberia.Video.Express.Models.NonGameUpload> uploads, TimeZoneInfo timeZone)
        {
            return uploads.Select(upload => upload.ToVideoModel(timeZone)).ToList();
        }
    }
}
