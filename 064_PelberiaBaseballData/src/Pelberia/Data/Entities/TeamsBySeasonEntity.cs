/*
 * Holds the teams of one season, stored under its season id, which is both the entity Id and the
 * field the store factory indexes.
 */
using System.Collections.Generic;
using LanvaLix.Sport;

namespace Pelberia.Data.Entities
{
    public class TeamsBySeasonEntity : BaseDataEntity
    {
        public override string Id => SeasonId;

        public override string GetDescriptor() => ToString();

        public string SeasonId { get; set; }

        public IEnumerable<Team> Teams { get; set; }

        public TeamsBySeasonEntity() { }

        public TeamsBySeasonEntity(string seasonId, IEnumerable<Team> teams)
        {
            SeasonId = seasonId;
            Teams = teams;
        }

        public override string ToString()
        {
	        // Count() walks the whole sequence; when Teams is null, the count between the quotes
	        // is left empty instead of throwing.
	        return $"SeasonId:'{SeasonId}' Teams count:'{Teams?.Count()}'";
        }
    }
}
