/*
 * Decides which multi-game at-bat events a next-fielder-position selection keeps, loads that
 * selection from saved state, writes it back, and renders it as summary text.
 */
using System;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using static Pelberia.Helpers;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class NextFielderFilter : FielderPositionFilterBase
{
    internal NextFielderFilter(DataFilter dataFilter) : base(dataFilter)
    {
    }

    /// <summary>
    /// Starts with a newline and the filter label, while ShortSummary gives only the comma-joined
    /// selected options.
    /// </summary>
    public override string Summary => $"\n{DataFilterResources.NextFielder}: {string.Join(", ", Selected.Select(EnumToString))}";

    public override string ShortSummary => string.Join(", ", Selected.Select(EnumToString));

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
        SelectFrom(source.State.NextFielders);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
        selectionState.NextFielders = Selected.ToArray();
    }

    protected override bool IsFiltered(IMultiGameAtBatEvent atBatEvent, FielderPositionFilterOption value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);
        // Returning true excludes the event, so in this mode box-score practice events are dropped
        // before any position check.
        if (DataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.BoxScore))
            return true;

        // With no fielders selected, an event stays if any of its fielders has a next position
        // among those Mapping gives for the option.
        if (SelectedFielderIds.IsEmpty())
            return !Mapping[value].Any(x => atBatEvent.Fielders.Any(f => f.NextFielderPosition == x));

        // Otherwise one fielder must match both a selected id and a mapped position, so a selected
        // player whose next position is outside the set leaves the event excluded.
        return !Mapping[value].Any(x => atBatEvent.Fielders.Any(f =>
            SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) && f.NextFielderPosition == x));
    }
}
