/*
 * Keeps only the most recent N at-bats among the games chosen in the games filter. CreateFacets
 * indexes at-bat IDs per game, newest first. UpdateState joins the IDs of the relevant games into
 * FilteredIds and sizes the custom facet to their count. IsFiltered then drops events whose at-bat
 * falls outside the first SelectedValue IDs, and saving or loading carries the [max, selected]
 * pair plus the kept IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PreviousAtBatsFilter : PreviousCountFilterBase {

	internal PreviousAtBatsFilter(DataFilter dataFilter) : base(dataFilter) { }

	public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.PreviousAtBats}: {CustomFacet.SelectedValue}";

	/// <summary>
	/// Gets a dictionary of at-bat IDs per game ID.
	/// </summary>
	/// <value>
	/// Dictionary where key is game ID and value is list of at-bat IDs.
	/// </value>
	public Dictionary<string, string[]> AtBatsPerGame { get; private set; }

	/// <summary>
	/// Groups are keyed by game ID. Within a game, at-bats are ordered by descending EventNum and
	/// deduplicated, so an at-bat with several events appears once and is counted once in MaxCount.
	/// </summary>
	public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false) {
		if (items == null || !items.Any()) {
			return;
		}

		// Sort by recency (newest games first, latest at-bats first within each game)
		AtBatsPerGame = items
			.OrderByDescending(item => item?.AtBat.InningHalf.Inning.Game.Date)
			.GroupBy(item => item?.AtBat.InningHalf.Inning.Game.Id.Id)
			.ToDictionary(g => g?.Key, g =>
				g?.OrderByDescending(item => item.EventNum)
				  .Select(item => item.AtBat?.Id.Id)
				  .Distinct()
				  .ToArray());

		MaxCount = AtBatsPerGame.Values.Sum(atBats => atBats.Length);

		// With no selection, the custom facet is set to the full count inside an edit block. The
		// facet's auto-select rule then runs once at EndEdit, sees value equal to max and leaves
		// it unselected.
		if (IsEmpty) {
			CustomFacet.BeginEdit();

			CustomFacet.MaxValue = MaxCount;
			CustomFacet.SelectedValue = MaxCount;

			CustomFacet.EndEdit();
		}

		UpdateState(items);
	}

	/// <summary>
	/// Saves the selection state to the specified <see cref="DataFilterSelectionState"/>.
	/// </summary>
	/// <param name="selectionState">Selection state object to save to.</param>
	protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState) {
		ArgumentNullException.ThrowIfNull(selectionState);

		// A null PreviousAtBats marks an unfiltered state. When the custom facet is selected, only
		// the first SelectedValue IDs are stored, e.g. 10 of 240.
		selectionState.PreviousAtBats = IsEmpty ? null : [CustomFacet.MaxValue, CustomFacet.SelectedValue];

		// Save current at-bat IDs
		selectionState.PreviousAtBatIds = CustomFacet.IsSelected ? FilteredIds?.Take(CustomFacet.SelectedValue).ToArray() : FilteredIds?.ToArray();
	}

	/// <summary>
	/// Loads the selection state from the specified <see cref="IDataFilterSelectionSource"/>.
	/// </summary>
	/// <param name="source">Source of selection state.</param>
	protected override void LoadSelection(IDataFilterSelectionSource source) {
		ArgumentNullException.ThrowIfNull(source);

		if (source.State.PreviousAtBats != null) {
			CustomFacet.BeginEdit();

			CustomFacet.MaxValue = source.State.PreviousAtBats[0];
			CustomFacet.SelectedValue = source.State.PreviousAtBats[1];

			CustomFacet.EndEdit();
		}

		if (source.State.PreviousAtBatIds != null) {
			FilteredIds = source.State.PreviousAtBatIds.ToList();
		}
	}

	public override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items) {
		UpdateState(items, true);
	}

	protected override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items, bool retry) {
		var gameFacets = !DataFilter.GamesFilter.IsEmpty ? DataFilter.GamesFilter.AllFacets.Where(f => f.IsSelected) : DataFilter.GamesFilter.VisibleFacets;

		// When the games filter has no selection and no visible facets, its state is rebuilt once
		// from items and this method reruns with retry false, so it recurses only one level. If
		// still nothing is visible, every game facet is used.
		if (DataFilter.GamesFilter.IsEmpty && !gameFacets.Any() && retry) {
			DataFilter.GamesFilter.UpdateState(items);

			UpdateState(items, false);

			return;
		}

		if (DataFilter.GamesFilter.IsEmpty && !gameFacets.Any()) {
			gameFacets = DataFilter.GamesFilter.AllFacets;
		}

		var gameIds = gameFacets.Cast<ISelectableModel<IMultiGameGame>>().Select(f => f.Model.Id.Id);

		// FilteredIds stays null until CreateFacets has built AtBatsPerGame. In that case MaxValue
		// is left as it was and IsFiltered keeps every event.
		FilteredIds = AtBatsPerGame?.Where(gameId => gameIds.Contains(gameId.Key)).SelectMany(kvp => kvp.Value);

		CustomFacet.BeginEdit();

		if (FilteredIds != null) {
			CustomFacet.MaxValue = FilteredIds.Count();
		}

		if (IsEmpty) {
			CustomFacet.SelectedValue = CustomFacet.MaxValue;
		}

		CustomFacet.EndEdit();
	}

	protected override bool IsFiltered(IMultiGameAtBatEvent atBatEvent, int value) {
		ArgumentNullException.ThrowIfNull(atBatEvent, nameof(atBatEvent));

		if (FilteredIds == null) {
			return false;
		}

		// Returns true to exclude an event. With SelectedValue 5, an event whose at-bat ID is
		// sixth or later in FilteredIds is removed, and while the custom facet is unselected
		// nothing is.
		return CustomFacet.IsSelected && FilteredIds.Take(CustomFacet.SelectedValue).All(id => id != atBatEvent.AtBat.Id.Id);
	}
}
