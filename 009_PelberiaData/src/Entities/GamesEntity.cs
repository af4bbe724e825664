/*
 * Caches games for one team and season.
 */
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Pelberia.Data.Entities
{
	public class GamesEntity : BaseDataEntity
	{
		/// <summary>
		/// The Id is derived from TeamId and SeasonId, prefixed with the length of TeamId.
		/// </summary>
		public override string Id => $"{TeamId.Length}:{TeamId}:{SeasonId}";

		public string TeamId { get; set; }
		
		public string SeasonId { get; set; }

		public IEnumerable<Game> Games { get; set; }

		public GamesEntity() { }

		public GamesEntity(string teamId, string seasonId, IEnumerable<Game> games)
		{
			TeamId = teamId;
			SeasonId = seasonId;
			Games = games;
		}

		public override string GetDescriptor()
		{
			return $"TeamId:'{TeamId}' SeasonId:'{SeasonId}' Games count: '{Games?.Count()}'";
		}

		public override int GetHashCode()
		{
			// Multiplication binds before XOR, giving 17 ^ (TeamId hash * 31) ^ (SeasonId hash *
			// 31); swapped ids hash alike, but Equals still compares Id.
			return 17 ^ TeamId.GetHashCode() * 31 ^ SeasonId.GetHashCode() * 31;
		}
	}
}
