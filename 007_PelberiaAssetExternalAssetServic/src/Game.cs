/*
 * Describes a game with full Competition, Season, GameArena and Team objects nested in it rather
 * than their ids, along with status, recording times, scores and team colours.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class Game
    {
        public long GameId { get; set; }
        
        public string ExternalId { get; set; }
        
        public string AssetId { get; set; }
        
        public GameStatus Status { get; set; }

        public DateTime OfficialTime { get; set; }
        
        public DateTime StartRecording { get; set; }
        
        public DateTime StopRecording { get; set; }
        
        public DateTime LatestChange { get; set; }
        
        public Competition Competition { get; set; }

        public Season Season { get; set; }
        
        public GameArena Arena { get; set; }

        /// <summary>
        /// A null score means no score is held; the per-set scores are kept separately in
        /// HomeScoreSets.
        /// </summary>
        public int? HomeScore { get; set; }

        public List<int> HomeScoreSets { get; set; }
        
        public string HomeTeamColor { get; set; }
        
        public Team HomeTeam { get; set; }

        /// <summary>
        /// GuestScore and GuestScoreSets mirror the home score fields.
        /// </summary>
        public int? GuestScore { get; set; }

        public List<int> GuestScoreSets { get; set; }
        
        public string GuestTeamColor { get; set; }
        
        public Team GuestTeam { get; set; }
        
        public string AltTitle { get; set; }
    }
}
