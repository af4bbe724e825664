/*
 * Filter set for listing games; every filter is nullable, so unset ones stay null, and paging and
 * sorting come from IPaginatedQuery.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class GetGamesRequest : IPaginatedQuery
    {
        public string Search { get; set; }

        public long? SeasonId { get; set; }

        public long? CompetitionId { get; set; }

        public CompetitionType? CompetitionType { get; set; }

        public long? ArenaId { get; set; }

        public long? TeamId { get; set; }

        public DateTime? From { get; set; }

        public DateTime? Until { get; set; }

        public DateTime? Updated { get; set; }

        public int? Skip { get; set; }
        
        public int? Take { get; set; }
        
        /// <summary>
        /// Uses the same field:direction form as the other requests; the dot in arena.name is
        /// escaped, so only a literal dot matches, e.g. arena.name:desc.
        /// </summary>
        [RegularExpression(@"^((gameId|officialTime|startRecording|stopRecording|arena\.name):(asc|desc))*$")]
        public string Sort { get; set; }
    }
}
