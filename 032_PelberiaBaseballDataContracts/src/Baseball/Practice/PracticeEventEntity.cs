using System.Linq;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Baseball.Practice
{
	/// <summary>
	/// Flattens session and pitch values into strings for the properties EventEntityBase declares.
	/// </summary>
	public class PracticeEventEntity : EventEntityBase
	{
		/// <summary>
		/// Fixed "yyyy-MM-dd" text, e.g. 2024-03-09; Session must be non-null or this throws.
		/// </summary>
		public override string EntityDate => Session.Date.ToString("yyyy-MM-dd");
		public override string SessionAwayTeamName => Session.AwayTeam?.Name;
		public override string SessionAwayTeamId => Session.AwayTeam?.Id;
		/// <summary>
		/// Null when there is no pitch or the swing result is Bip, so balls in play give no swing
		/// text.
		/// </summary>
		public override string PitchSwingResult => Pitch?.SwingResult == SwingResult.Bip ? null : Pitch?.SwingResult.ToString();
		/// <summary>
		/// Only Success and Miss are passed through as text; every other execution value, or no
		/// pitch, becomes null.
		/// </summary>
		public override string PitchPitchExecution => Pitch?.PitchExecution is PitchExecution.Success or PitchExecution.Miss ? Pitch.PitchExecution.ToString() : null;
		/// <summary>
		/// Comma-joined zones, e.g. "4,5"; a null or empty zone list gives null rather than an
		/// empty string.
		/// </summary>
		public override string PitchIntendedPitchZone => Pitch?.IntendedPitchZone != null && !Pitch.IntendedPitchZone.IsEmpty() ? string.Join(",", Pitch.IntendedPitchZone) : null;
	}
}
