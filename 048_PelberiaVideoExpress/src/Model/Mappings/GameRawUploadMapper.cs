/*
 * Maps raw game upload records into view models, formatting the upload date as year/month/day in
 * the given time zone.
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
    public static class GameRawUploadMapper
    {
        public static GameRawVideoModel ToGameRawVideoModel(this global::Pelberia.Video.Express.Models.GameRawUpload upload, TimeZoneInfo timeZone)
        {
            // A null upload maps to null, so the list helper keeps nulls in their positions. Team
            // is dereferenced without a check.
            if (upload == null)
                return null;

            return new GameRawVideoModel
            {
                GameID = (int)upload.GameId,
                UploadJobID = (int)upload.UploadJobId,
                UploadDate = upload.UploadDate.ToString("yyyy\\/MM\\/dd", timeZone),
                Quality = upload.Quality,
                Source = upload.Source,
                TotalFiles = upload.TotalFiles,
                TotalGB = upload.TotalGB,
                TotalMP4s = upload.TotalMP4s,
                Angle = upload.Angle,
                TeamName = upload.Team.Name,
                EncoderFiles = upload.EncoderFiles
            };
        }

        public static List<GameRawVideoModel> ToGameRawVideoModels(this List<global::Pelberia.Video.Express.Models.GameRawUpload> uploads, TimeZoneInfo timeZone)
        {
            // The output keeps the input order and length.
            return uploads.Select(upload => upload.ToGameRawVideoModel(timeZone)).ToList();
        }
    }
}
