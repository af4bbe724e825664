namespace LanvaLix.Sport
{
	public class TeamRef : MonikerRef
	{
		/// <summary>
		/// Full Moniker name for Team
		/// </summary>
		public string FullName { get; set; }

		/// <summary>
		/// League ConferenceMoniker for Team
		/// </summary>
		public MonikerRef Conference { get; set; }

		/// <summary>
		/// League DivisionMoniker for Team
		/// </summary>
		public MonikerRef Division { get; set; }

		/// <summary>
		/// Sport of Team
		/// </summary>
		public DocumentRef Sport { get; set; }

		/// <summary>
		/// Converting null gives null. League, Group and the other Team fields are dropped, so a
		/// TeamRef cannot be turned back into a full Team.
		/// </summary>
		public static implicit operator TeamRef(Team document)
		{
			if (document == null)
				return null;

			return new TeamRef
			{
				Id = document.Id,
				Iid = document.Iid,
				Name = document.Name,
				FullName = document.FullName,
				Abbr = document.Abbreviation,
				Conference = document.Conference,
				Division = document.Division,
				Sport = document.Sport
			};
		}
	}
}
