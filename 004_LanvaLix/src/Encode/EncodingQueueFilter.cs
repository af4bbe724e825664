/*
 * Filter for listing the encoding queue by job status, datacenter and job source type, or by
 * sport, league, season or game, with optional skip and take.
 */
using System.Collections.Generic;

using LanvaLix.Operations;

namespace LanvaLix.Encode
{
    public class EncodingQueueFilter
    {
        public List<JobStatus> JobStatuses { get; set; }
        public List<string> Datacenters { get; set; }
        public List<JobHandlerType> JobSourceTypes { get; set; }

        public string SportId { get; set; }
        public string LeagueId { get; set; }
        public string[] LeagueIds { get; set; }
        public string SeasonId { get; set; }
        public string GameId { get; set; }

        public int? Skip { get; set; }
        public int? Take { get; set; }
    }
}
