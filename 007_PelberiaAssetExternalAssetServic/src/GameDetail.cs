/*
 * Flat detail view of a game: unlike Game, it refers to season, arena and teams by id instead of
 * nested objects, and adds the game's streams.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class GameDetail
    {
        public long GameId { get; set; }

        public long SeasonId { get; set; }

        public long ArenaId { get; set; }

        public string ExternalId { get; set; }

        public string AssetId { get; set; }

        public GameStatus Status { get; set; }

        public DateTime OfficialTime { get; set; }

        public DateTime StartRecording { get; set; }

        public DateTime StopRecording { get; set; }

        public long? HomeTeamId { get; set; }

        public string HomeTeamColor { get; set; }

        public int? HomeScore { get; set; }

        public List<int> HomeScoreSets { get; set; }

        public long? GuestTeamId { get; set; }

        public string GuestTeamColor { get; set; }

        public int? GuestScore { get; set; }

        public List<int> GuestScoreSets { get; set; }

        public string AltTitle { get; set; }

        /// <summary>
        /// Each entry is a GameStream with its own live and recorded URLs; being a reference type,
        /// the list is null unless set.
        /// </summary>
        public List<GameStream> Streams { get; set; }
    }
}
