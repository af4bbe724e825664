/*
 * Holds the query types for arenas and for seasons that can be scheduled, with CanScheduleSeason
 * as the season result shape; both request types implement IPaginatedQuery and restrict Sort by a
 * regular expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class GetArenasRequest : IPaginatedQuery
    {
        public string Search { get; set; }

        public bool? Inactive { get; set; }

        public string Country { get; set; }

        public CompetitionType? CanSchedule { get; set; }

        public int? Skip { get; set; }
        public int? Take { get; set; }

        /// <summary>
        /// Accepts zero or more field:direction pairs written back to back, e.g. name:asc or
        /// name:asccity:desc, and also the empty string; a comma between pairs does not match.
        /// </summary>
        [RegularExpression(@"^((arenaId|name|city):(asc|desc))*$")]
        public string Sort { get; set; }
    }

    public class CanScheduleSeason
    {
        public long SeasonId { get; set; }

        public string Name { get; set; }

        public string CompetitionName { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public bool EditOnly { get; set; }

        public Competition Competition { get; set; }

        public List<Team> Teams { get; set; }
    }

    public class GetCanScheduleSeasonRequest : IPaginatedQuery
    {
        public long ArenaId { get; set; }
        public CompetitionType? CompetitionType { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }

        [RegularExpression(@"^((name|competitionName|competitionId):(asc|desc))*$")]
        public string Sort { get; set; }
    }
}
