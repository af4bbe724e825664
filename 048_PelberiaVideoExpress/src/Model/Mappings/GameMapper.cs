/*
 * Projects service game records into two view models, a game row and a game-video row. Both format
 * dates as year/month/day in the caller's time zone. The list helpers map each game in input
 * order. ToGameModel also converts per-angle upload progress through ToGameAnglesModel, which
 * groups the progress entries by angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class GameMapper
    {
        public static GameModel ToGameModel(this global::Pelberia.Video.Express.Models.Game game, TimeZoneInfo timeZone)
        {
            // Missing workflow flags read as false, and missing angle progress becomes
            // GameAnglesModel.Empty. TeamA and TeamB are dereferenced directly.
            var gameModel = new GameModel
            {
                GameID = (int)game.Id,
                LeagueID = (int)game.LeagueId,
                GameDate = game.Date.ToString("yyyy\\/MM\\/dd", timeZone),
                GameName = game.Name,
                UploadComplete = game.VideoUploadCompleted ? "yes" : "no",
                HasDataUploads = game.HasDataUploads,
                HasAwayPitchChart = game.GameTrackerWorkflowFlags?.HasAwayTeamPitchCharts ?? false,
                HasHomePitchChart = game.GameTrackerWorkflowFlags?.HasHomeTeamPitchCharts ?? false,
                HasIngestedCharts = game.GameTrackerWorkflowFlags?.HasIngestedCharts ?? false,
                TeamIDA = (int)game.TeamA.Id,
                TeamNameA = game.TeamA.Name,
                AbbrA = game.TeamA.Abbr,
                AbbrShortNameA = game.TeamA.AbbrShortName,
                TeamIDB = (int)game.TeamB.Id,
                TeamNameB = game.TeamB.Name,
                AbbrB = game.TeamB.Abbr,
                AbbrShortNameB = game.TeamB.AbbrShortName,
                UploadProgressByAngle = game.AnglesUploadProgress?.ToGameAnglesModel() ?? GameAnglesModel.Empty
            };

            return gameModel;
        }

        public static GameVideoModel ToGameVideoModel(this global::Pelberia.Video.Express.Models.Game game, TimeZoneInfo timeZone)
        {
            // Date and GameDate hold the same string. BoxScores is false for a null list, because
            // the lifted comparison with null is false. BoxScoreID joins the IDs, e.g. [5, 9]
            // gives "5,9", and is empty for a null or empty list.
            var videoModel = new GameVideoModel
            {
                GameID = (int)game.Id,
                LeagueID = (int)game.LeagueId,
                Date = game.Date.ToString("yyyy\\/MM\\/dd", timeZone),
                GameDate = game.Date.ToString("yyyy\\/MM\\/dd", timeZone),
                GameName = game.Name,
                BoxScores = game.BoxScoreUploadJobIds?.Count > 0,
                BoxScoreID = game.BoxScoreUploadJobIds != null ? string.Join(",", game.BoxScoreUploadJobIds) : string.Empty,
                FGStatus = game.HasFullGameUploads ? "✓" : "",
                RawStatus = game.VideoUploadCompleted ? "✓" : ""
            };

            return videoModel;
        }

        public static List<GameModel> ToGameModels(this IEnumerable<global::Pelberia.Video.Express.Models.Game> games, TimeZoneInfo timeZone)
        {
            return games.Select(game => game.ToGameModel(timeZone)).ToList();
        }

        public static List<GameVideoModel> ToGameVideoModels(this IEnumerable<global::Pelberia.Video.Express.Models.Game> games, TimeZoneInfo timeZone)
        {
            return games.Select(game => game.ToGameVideoModel(timeZone)).ToList();
        }

        /// <summary>
        /// Entries that share an angle ID form one list in input order. For example, two entries
        /// for angle 1 and one for angle 2 give keys 1 and 2 with two files and one file. Each file
        /// is flagged when its source is TV.
        /// </summary>
        private static GameAnglesModel ToGameAnglesModel(this IEnumerable<global::Pelberia.Video.Express.Models.AngleUploadProgress> p)
        {
            var dictionary = p.GroupBy(x => (int)x.AngleId, x => new GameAngleFileModel((int)x.AngleId, x.Percent, (int)x.TeamId, x.VideoSource == global::Pelberia.Video.Express.Models.VideoSource.TV)).ToDictionary(x => x.Key, x => x.ToList());
            return new GameAnglesModel(dictionary);
        }
    }
}
