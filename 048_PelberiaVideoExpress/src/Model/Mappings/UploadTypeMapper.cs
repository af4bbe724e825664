/*
 * Translates the model's UploadType into the database enum with the same member names, using one
 * case per member.
 */
using System;
using Pelberia.VideoExpress.Model.Models;
using DBModels = Pelberia.Video.Express.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class UploadTypeMapper
    {
        public static DBModels.UploadType ToUploadType(this UploadType uploadType)
        {
            switch (uploadType)
            {
                case UploadType.Game:
                    return DBModels.UploadType.Game;
                case UploadType.BoxScoreOrPlayByPlay:
                    return DBModels.UploadType.BoxScoreOrPlayByPlay;
                case UploadType.NonGame:
                    return DBModels.UploadType.NonGame;
                case UploadType.Roster:
                    return DBModels.UploadType.Roster;
                default:
                    // Any other value, such as an integer cast to UploadType that names no member,
                    // throws ArgumentOutOfRangeException rather than mapping to a default.
                    throw new ArgumentOutOfRangeException(nameof(uploadType), uploadType, "Unknown upload type");
            }
        }
    }
}
