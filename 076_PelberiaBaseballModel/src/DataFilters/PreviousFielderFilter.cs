using System;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Narrows events by the position of the fielder who handled the ball before; the previous-fielder
/// side of <see cref="NextFielderFilter"/>.
/// </summary>
public sealed class PreviousFielderFilter : FielderPositionFilterBase
{
    internal PreviousFielderFilter(DataFilter dataFilter) : base(dataFilter)
    {
    }

    public override string Summary => $"\n{DataFilterResources.PreviousFielder}: {string.Join(", ", Selected.Select(EnumToString))}";

    public override string ShortSummary => string.Join(", ", Selected.Select(EnumToString));

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
        SelectFrom(source.State.PreviousFielders);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
        selectionState.PreviousFielders = Selected.ToArray();
    }

    protected override bool IsFiltered(IMultiGameAtBatEvent atBatEvent, FielderPositionFilterOption value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // With no fielders chosen, any fielder whose previous position maps from the option keeps
        // the event; with fielders chosen, that fielder must be one of them.
        if (SelectedFielderIds.IsEmpty())
            return !Mapping[value].Any(x => atBatEvent.Fielders.Any(f => f.PreviousFielderPosition == x));

        return !Mapping[value].Any(x => atBatEvent.Fielders.Any(f =>
            SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) && f.PreviousFielderPosition == x));
    }
}
