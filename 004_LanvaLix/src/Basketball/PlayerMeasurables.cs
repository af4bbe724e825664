/*
 * Describes a player for one season, keyed by a string SeasonId. Height, Weight and IsRedshirt are
 * nullable, so they may be absent.
 */
using Newtonsoft.Json;
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
	public class PlayerMeasurables
	{
		public string SeasonId { get; set; }

		public int? Height { get; set; }
		
		public int? Weight { get; set; }

		public EligibilityYear EligibilityYear { get; set; }

		public PlayerPosition Position { get; set; }
		
		public string HighSchoolName { get; set; }

		public bool? IsRedshirt { get; set; }
	}
}
