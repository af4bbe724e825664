using System;

namespace LanvaLix.Basketball {
	/// <summary>
	/// One transfer record of a college player.
	/// </summary>
	public class BasketballCollegePlayerTransfer {
		/// <summary>
		/// Referes to the season we should add this transfer to.
		/// </summary>
		public string SeasonId { get; set; }

		/// <summary>
		/// Indicates whether this played is in the Portal.
		/// </summary>
		public bool InPortal { get; set; }

		/// <summary>
		/// Indicates when the player has committed.
		/// </summary>
		public DateTime? CommittedOn { get; set; }

		/// <summary>
		/// TeamID referring should we notify his new team
		/// </summary>
		public string NewTeamId { get; set; }
	}
}
