using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Model.DataFilters.Persistance;

/// <summary>
/// This class represents a data source for selecting filters in the data filter functionality.
/// </summary>
public class DataFilterSelectionSource : IDataFilterSelectionSource {
	/// <summary>
	/// Initializes a new instance of the <see cref="DataFilterSelectionSource"/> class.
	/// </summary>
	/// <param name="state">
	/// The state of the data filter selection.
	/// </param>
	/// <param name="games">
	/// The collection of games.
	/// </param>
	/// <param name="pitches">
	/// The collection of pitches.
	/// </param>
	public DataFilterSelectionSource(DataFilterSelectionState state, IEnumerable<IMultiGameGame>? games,
		IEnumerable<IMultiGameAtBatEvent>? pitches) {
		// A state is required; games and pitches may be null.
		if (state == null)
			throw new ArgumentNullException(nameof(state));
		State = state;

		// Arrays are taken so later changes to the passed sequences do not reach this source.
		if (games != null) Games = games.ToArray();
		// When null is passed, Pitches stays null rather than empty, as does Games.
		if (pitches != null) Pitches = pitches.ToArray();
	}

	/// <summary>
	/// Gets the selection state for the DataFilter.
	/// </summary>
	public DataFilterSelectionState State { get; }

	/// <summary>
	/// Gets all games available (pro or practice).
	/// </summary>
	public IEnumerable<IMultiGameGame> Games { get; }

	/// <summary>
	/// Gets or sets the pitches in a game or play.
	/// </summary>
	[Obsolete("TODO: Revise and eventually remove ...")]
	public IEnumerable<IMultiGameAtBatEvent> Pitches { get; set; }
}
