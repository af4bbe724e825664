/*
 * Maps raw video file records one to one into file view models, copying the IDs and angle details
 * and turning upload progress into text.
 */
using CalsaNix;
using System.Collections.Generic;
using System.Linq.Expressions;
using Serilog;
using System.Linq;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Models.Attributes;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class GameRawVideoFileModelMapper
    {
        public static GameRawVideoFileModel ToGameRawVideoFileModel(this global::Pelberia.Video.Express.Models.GameRawVideoFile file)
        {
            // A null file maps to null, and the list helper keeps such nulls in their positions.
            if (file == null)
                return null;

            // ULProgress uses the parameterless ToString, so for a numeric value the current
            // culture decides formatting, such as the decimal separator.
            return new GameRawVideoFileModel
            {
                UploadFileID = file.UploadFileId,
                UploadJobID = file.UploadJobId,
                AngleID = file.AngleId,
                AngleIndex = file.AngleIndex,
                FileName = file.FileName,
                ULProgress = file.FileProgressPercent.ToString(),
                TVSource = file.TvSource
            };
        }

        public static List<GameRawVideoFileModel> ToGameRawVideoFileModels(this IEnumerable<global::Pelberia.Video.Express.Models.GameRawVideoFile> files)
        {
            return files.Select(ToGameRawVideoFileModel).ToList();
        }
    }
}
