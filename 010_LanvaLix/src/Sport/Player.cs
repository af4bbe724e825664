/*
 * Holds a player's profile as an API entity: names, birth and origin details, schooling, physical
 * measures, sport, default position, jersey number, and links to external source records and
 * source information.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Sport
{
	public class Player : ApiEntity, IPlayer, IDocument, ISportBound
	{
		public string Name { get; set; }

		/// <summary>
		/// Not nullable, so an unset value reads as DateTime.MinValue rather than null.
		/// </summary>
		public DateTime BirthDate { get; set; }

		public string BirthPlace { get; set; }

		public string HomeTown { get; set; }

		public string HomeState { get; set; }

		public BasicMonikerRef CountryOfOrigin { get; set; }

		public BasicMonikerRef DualCitizenshipCountry { get; set; }

		public string College { get; set; }

		public string HighSchool { get; set; }

		public int HighSchoolGraduationYear { get; set; }

		public bool CollegeCommitment { get; set; }

		public DateTime Debut { get; set; }

		public string FirstName { get; set; }

		public int Height { get; set; }

		public string LastName { get; set; }

		public DocumentRef Sport { get; set; }

		public string Status { get; set; }

		public int Weight { get; set; }

		public string ImageUrl { get; set; }

		public MonikerRef DefaultPosition { get; set; }

		public uint Ids { get; set; }

		/// <summary>
		/// Nullable, so a missing number stays distinct from zero.
		/// </summary>
		public int? Number { get; set; }

		public List<ExternalSourceId> ExternalSourceIds { get; set; }

		public SourceInfo SourceInfo { get; set; }
	}
}
