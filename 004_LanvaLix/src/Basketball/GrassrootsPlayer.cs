/*
 * Holds one player's entry for an event as an API entity. It carries team details and the team
 * director's contacts, with links to a player and team document. It also records personal details,
 * contacts, school, academy, coach and country. Most fields are free strings with no format
 * enforced.
 */
namespace LanvaLix.Basketball
{
	public class GrassrootsPlayer : ApiEntity
	{
        public DocumentRef Event { get; set; }

        public string TeamId { get; set; }

        public string TeamName { get; set; }

		public string TeamDivision { get; set; }

		public string TeamDirectorName { get; set; }

		public string TeamDirectorPhone { get; set; }

		public string TeamDirectorEmail { get; set; }

        public DocumentRef PelberiaPlayer { get; set; }

        public DocumentRef PelberiaTeam { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Nullable, so a missing number stays distinct from zero. BirthYear and GraduationYear are
        /// not nullable, so an unset year reads 0.
        /// </summary>
        public uint? JerseyNumber { get; set; }

        public uint BirthYear { get; set; }

        public uint GraduationYear { get; set; }

		/// <summary>
		/// Stored as text, not a number, so any height format passes through unchanged.
		/// </summary>
		public string Height { get; set; }

		public string Position { get; set; }

		public string Phone { get; set; }

		public string Email { get; set; }

		public string TwitterUsername { get; set; }

		public string InstagramUsername { get; set; }

		public string SchoolName { get; set; }

		public string SchoolCity { get; set; }

		public string SchoolState { get; set; }

		public string AcademyName { get; set; }

		public string CoachName { get; set; }

		public string CoachPhone { get; set; }

		public string CountryName { get; set; }
				
		public string CountryCode { get; set; }
	}
}
