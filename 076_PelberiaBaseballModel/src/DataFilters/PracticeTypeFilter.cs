/*
 * A facet group over practice session types that reads each event's game session type. Its facets
 * are fixed to sim game, batting practice and bullpen. They are built once in the constructor, and
 * later CreateFacets calls do nothing. The selection is saved as an array of the chosen types and
 * restored through SelectFrom, and the summaries show localized names for those types.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Filtering;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Pelberia.Baseball.Model.DataFilters;

public class PracticeTypeFilter : DataFilterValueFacetGroup<PracticeSessionType>
{
    public PracticeTypeFilter()
    {
        Init(atBatEvent => atBatEvent.AtBat.InningHalf.Inning.Game.SessionType);
        // The facets are built once here from the session types the filter names; the override
        // below ignores later calls, so the facet set never changes.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        // ShortSummary is built from the selection, so each change to the selection announces it.
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    /// <summary>
    /// The summary starts with a line break, then the localized label, then the short summary.
    /// </summary>
    public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.PracticeType}: {ShortSummary}";

    /// <summary>
    /// For example, SimGame and Bullpen selected give their localized names joined by ", ".
    /// </summary>
    public override string ShortSummary => string.Join(", ", Selected.Select(EnumToString));

    public override void CreateFacets(System.Collections.Generic.IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
    }

    /// <summary>The session types the filter names, whatever the events hold.</summary>
    protected override System.Collections.Generic.IEnumerable<PracticeSessionType> BuildDistinctValues(System.Collections.Generic.IEnumerable<IMultiGameAtBatEvent> items) =>
        [PracticeSessionType.SimGame, PracticeSessionType.BattingPractice, PracticeSessionType.Bullpen];

    protected override void TrueSaveSelectionState(Persistance.DataFilterSelectionState selectionState)
    {
        ArgumentNullException.ThrowIfNull(selectionState);

        selectionState.PracticeTypes = Selected.ToArray();
    }

    protected override void LoadSelection(Persistance.IDataFilterSelectionSource source)
    {
        ArgumentNullException.ThrowIfNull(source);

        // A missing state or a missing PracticeTypes array leaves the current selection as it is.
        if (source.State?.PracticeTypes is null)
        {
            return;
        }

        SelectFrom(source.State.PracticeTypes);
    }

    /// <summary>
    /// Any value other than the three facet types throws ArgumentOutOfRangeException.
    /// </summary>
    internal static string EnumToString(PracticeSessionType value) => value switch
    {
        PracticeSessionType.SimGame => Resources.Model.MultiGame.DataFilter.SimGame,
        PracticeSessionType.BattingPractice => Resources.Model.MultiGame.DataFilter.BattingPractice,
        PracticeSessionType.Bullpen => Resources.Model.MultiGame.DataFilter.Bullpen,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };
} // EndOfClass
