/*
 * An IApiEntity for a player's career, holding its PlayerCareerItem entries with owner and update
 * time.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
	public class PlayerCareer : IApiEntity
	{
		public string Id { get; set; }

		public uint Iid { get; set; }

		public List<PlayerCareerItem> Items { get; set; }

		public System.DateTime Updated { get; set; }

		public OwnerRef Owner { get; set; }

		public bool Internal { get; set; }
	}
}
