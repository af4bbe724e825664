/*
 * Caches the seasons of one league, with LeagueId as Id; TeamsEntity uses the same Id scheme, but
 * the type check in Equals keeps the two apart.
 */
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Pelberia.Data.Entities
{
    public class SeasonsEntity : BaseDataEntity
    {
		public override string Id => LeagueId;

		public string LeagueId { get; set; }
		
		public IEnumerable<Season> Seasons { get; set; }

		public SeasonsEntity() { }

        public SeasonsEntity(string leagueId, IEnumerable<Season> seasons)
        {
            LeagueId = leagueId;
            Seasons = seasons;
        }

		public override string GetDescriptor()
		{
            // A null Seasons prints an empty count.
            return $"LeagueId:'{LeagueId}' Seasouns count: '{Seasons?.Count()}'";
		}
	}
}
