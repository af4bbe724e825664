/*
 * Caches the teams of one league under LeagueId; sharing that Id with SeasonsEntity does not make
 * them equal because Equals also requires the same runtime type.
 */
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Pelberia.Data.Entities
{
    public class TeamsEntity : BaseDataEntity
    {
		public override string Id => LeagueId;

		public string LeagueId { get; set; }
		
		public IEnumerable<Team> Teams { get; set; }

		public TeamsEntity() { }

        public TeamsEntity(string leagueId, IEnumerable<Team> teams)
        {
            LeagueId = leagueId;
            Teams = teams;
        }

		public override string GetDescriptor()
		{
            // A null Teams prints an empty count.
            return $"LeagueId:'{LeagueId}' Teams count:'{Teams?.Count()}'";
		}
	}
}
