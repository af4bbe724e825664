/*
 * One career entry: player, team, season and league references, a ushort Order and a permission
 * flag.
 */
using Newtonsoft.Json;
using LanvaLix.Sport;
using TeamRef = LanvaLix.Sport.TeamRef;

namespace LanvaLix.Basketball
{
	public class PlayerCareerItem
	{
		public PlayerRef Player { get; set; }

		public TeamRef Team { get; set; }

		public BasicMonikerRef Season { get; set; }

		public MonikerRef League { get; set; }

		public ushort Order { get; set; }

		public bool HasPermission { get; set; }
	}
}
