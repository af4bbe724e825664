/*
 * Translates the service's game video status into the app's enum, which has members of the same
 * four names.
 */
using CalsaNix;
using System.Linq.Expressions;
using Serilog;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Models.Attributes;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class GameVideoStatusMapper
    {
        public static GameVideoStatus ToGameVideoStatus(this global::Pelberia.Video.Express.Models.GameVideoStatus source)
        {
            switch (source)
            {
                case global::Pelberia.Video.Express.Models.GameVideoStatus.Unknown:
                    return GameVideoStatus.Unknown;
                case global::Pelberia.Video.Express.Models.GameVideoStatus.Scheduled:
                    return GameVideoStatus.Scheduled;
                case global::Pelberia.Video.Express.Models.GameVideoStatus.InProgress:
                    return GameVideoStatus.InProgress;
                case global::Pelberia.Video.Express.Models.GameVideoStatus.Done:
                    return GameVideoStatus.Done;
                default:
                    return GameVideoStatus.Unknown;
            }
        }
    }
}
