/*
 * Facet group that narrows multi-game at-bat events by the roster positions of their fielders,
 * building on FielderPositionFilterBase. It summarizes its selection as labels and persists it in
 * the FielderPositions state. It excludes an event unless a fielder, or a selected fielder when
 * any are chosen, played one of the positions mapped to the chosen option.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class FielderPositionFilter : FielderPositionFilterBase
{
    internal FielderPositionFilter(DataFilter dataFilter)
        : base(dataFilter)
    {
    }

    public override string Summary =>
        "\n" + Resources.Model.MultiGame.DataFilter.FielderPosition + ": " + string.Join(", ", Selected.Select(EnumToString));

    public override string ShortSummary =>
        string.Join(", ", Selected.Select(EnumToString));

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));

        SelectFrom(source.State.FielderPositions);
    }

    protected override void TrueSaveSelectionState(Persistance.DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

        selectionState.FielderPositions = [.. Selected];
    }

    protected override bool IsFiltered(IMultiGameAtBatEvent atBatEvent, FielderPositionFilterOption value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        if (this.DataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Fielder))
        {
            // When the mode reports this game's session type as filtered for fielder practice, the
            // event is excluded whatever option is tested.
            return true;
        }

        if (SelectedFielderIds.IsEmpty())
        {
            // Mapping turns one option into several roster positions; the event stays if any
            // fielder holds any of them.
            return !Mapping[value].Any(x => atBatEvent.Fielders.Any(f => f.Fielder.RosterPosition == x));
        }

        return !Mapping[value].Any(x =>
            atBatEvent.Fielders.Any(f =>
                SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) && f.Fielder.RosterPosition == x
            )
        );
    }
}
