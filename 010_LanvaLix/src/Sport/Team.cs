/*
 * Holds a team as a sport-bound API entity: names, league grouping, display colors and logo, a
 * permission group reference and external source identifiers.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using LanvaLix.Security;

namespace LanvaLix.Sport
{
	public class Team : ApiEntity, ISportBound
	{
		public string Name { get; set; }
		/// <summary>
		/// TeamRef's implicit conversion copies this into Abbr, along with the ids, Name, FullName,
		/// Conference, Division and Sport.
		/// </summary>
		public string Abbreviation { get; set; }
		public bool Customer { get; set; }
		public bool MultiAngle { get; set; }

		public string FullName { get; set; }

		public MonikerRef Division { get; set; }

		public MonikerRef Conference { get; set; }

		public MonikerRef League { get; set; }

		public DocumentRef Sport { get; set; }
		public string TimeZone { get; set; }
		public PermissionGroupRef Group { get; set; }

		public string LogoUrl { get; set; }

		public string Color { get; set; }

		public string SecondaryColor { get; set; }

		public uint Ids { get; set; }

		public List<ExternalSourceId> ExternalSourceIds { get; set; }
		public SourceInfo SourceInfo { get; set; }
	}
}
