/*
 * Caches the leagues of one sport, with SportId as the entity Id.
 */
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Pelberia.Data.Entities
{
    public class LeaguesBySportEntity : BaseDataEntity
    {
		public override string Id => SportId;

		public string SportId { get; set; }

        public IEnumerable<League> Leagues { get; set; }

		public LeaguesBySportEntity() { }

        public LeaguesBySportEntity(string sportId, IEnumerable<League> leagues)
        {
            SportId = sportId;
            Leagues = leagues;
        }

		public override string GetDescriptor()
		{
            // Count() walks the sequence on each call, so a lazily built Leagues is re-enumerated;
            // a null Leagues prints an empty count.
            return $"SportId:'{SportId}' Leagues count: '{Leagues?.Count()}'";
		}
	}
}
