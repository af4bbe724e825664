/*
 * Request that scopes a tags query by season, league, competition, team, games and customer team,
 * with a TagsFilter string.
 */
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
	public class PossessionReportTagsDescriptor
	{
        public BasicMonikerRef Season { get; set; }

        public MonikerRef League { get; set; }

        public BasicMonikerRef Competition { get; set; }

        public MonikerRef Team { get; set; }

        public List<GameRef> Games { get; set; }

		public MonikerRef CustomerTeam { get; set; }

		public string TagsFilter { get; set; }
	}
}
