/*
 * Filters multi-game at-bat events by which bases were occupied when each at-bat began. Every
 * non-default BaserunnersOption value gets a fixed facet, built once in the constructor. Option
 * reads and writes the selection as combined flags. Selection changes refresh ShortSummary, and
 * the selection is saved to and restored from the state's Baserunners property.
 */
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Filtering;
using Pelberia.Common;
using ReactiveUI;
using System;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BaserunnersFilter : DataFilterValueFacetGroup<BaserunnersOption>
{
    private readonly DataFilter _dataFilter;

    internal BaserunnersFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;

        // IsFiltered is called with an event and one facet value, and returns true when that event
        // should be dropped for that value.
        base.Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BaserunnersOption>(IsFiltered));
        // Calls the base implementation directly because this class's CreateFacets override does
        // nothing, so facets are built only here. The empty sequence is enough because
        // BuildDistinctValues reads no items.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    /// <summary>
    /// The getter ORs the selected facets' flags together and yields Empty when nothing is
    /// selected. The setter selects each facet whose flag shares any bit with the value and clears
    /// the rest, so one combined value can select several facets.
    /// </summary>
    public BaserunnersOption Option
    {
        get
        {
            BaserunnersOption value = BaserunnersOption.Empty;
            foreach (ISelectableModel<BaserunnersOption> facet in _allFacets.Where(f => f.IsSelected))
                value |= facet.Model;

            return value;
        }
        set
        {
            foreach (ISelectableModel<BaserunnersOption> facet in _allFacets)
                facet.IsSelected = (facet.Model & value) > 0;
        }
    }

    public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.RunnersOnBase}: {string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";
    public override string ShortSummary => $"{string.Join(", ", Selected.Select(s => EnumToString(s, true)))}";

    /// <summary>
    /// Only single bases and pairs have short forms. Any value without a case returns an empty
    /// string rather than throwing.
    /// </summary>
    private string EnumToString(BaserunnersOption value, bool isShort = true)
    {
        switch (value)
        {
            case BaserunnersOption.None:
                return Resources.Model.MultiGame.DataFilter.None;
            case BaserunnersOption.OnBase:
                return Resources.Model.MultiGame.DataFilter.OnBase;
            case BaserunnersOption.OnFirst:
                return isShort ? Resources.Model.MultiGame.DataFilter.FirstDig : Resources.Model.MultiGame.DataFilter.OnFirst;
            case BaserunnersOption.OnSecond:
                return isShort ? Resources.Model.MultiGame.DataFilter.SecondDig : Resources.Model.MultiGame.DataFilter.OnSecond;
            case BaserunnersOption.OnThird:
                return isShort ? Resources.Model.MultiGame.DataFilter.ThirdDig : Resources.Model.MultiGame.DataFilter.OnThird;
            case BaserunnersOption.FirstAndSecond:
                return isShort ? Resources.Model.MultiGame.DataFilter.FirstDig_SecondDig : Resources.Model.MultiGame.DataFilter.FirstAndSecond;
            case BaserunnersOption.FirstAndThird:
                return isShort ? Resources.Model.MultiGame.DataFilter.FirstDig_ThirdDig : Resources.Model.MultiGame.DataFilter.FirstAndThird;
            case BaserunnersOption.SecondAndThird:
                return isShort ? Resources.Model.MultiGame.DataFilter.SecondDig_ThirdDig : Resources.Model.MultiGame.DataFilter.SecondAndThird;
            case BaserunnersOption.BasesLoaded:
                return Resources.Model.MultiGame.DataFilter.Loaded;
            case BaserunnersOption.RISP:
                return Resources.Model.MultiGame.DataFilter.RISP;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Left empty so the constructor-built facets, and their selection, stay unchanged when new
    /// data arrives.
    /// </summary>
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
        //Do nothing because these are pregenerated
    }

    protected override IEnumerable<BaserunnersOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
       return EnumHelper.GetValues<BaserunnersOption>().Except(new[] { default(BaserunnersOption) });
    }

    /// <summary>
    /// Returns the negation of the match. Slots 1 to 3 of StartRunnersOnBase are first, second and
    /// third, and a non-null slot counts as occupied. Exact options demand the other bases be
    /// empty, while OnBase and RISP accept any match. For example, runners on first and third pass
    /// OnBase and RISP but fail OnFirst.
    /// </summary>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BaserunnersOption model)
    {
        // When the mode reports this practice session type as filtered, the event is dropped for
        // every option.
        if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.HitTrax))
            return true;

        bool hasFirst = atBatEvent.StartRunnersOnBase[1] != null;
        bool hasSecond = atBatEvent.StartRunnersOnBase[2] != null;
        bool hasThird = atBatEvent.StartRunnersOnBase[3] != null;
        bool pass = model switch
        {
            BaserunnersOption.None => !hasFirst && !hasSecond && !hasThird,
            BaserunnersOption.OnBase => hasFirst || hasSecond || hasThird,
            BaserunnersOption.OnFirst => hasFirst && !hasSecond && !hasThird,
            BaserunnersOption.OnSecond => !hasFirst && hasSecond && !hasThird,
            BaserunnersOption.OnThird => !hasFirst && !hasSecond && hasThird,
            BaserunnersOption.FirstAndSecond => hasFirst && hasSecond && !hasThird,
            BaserunnersOption.FirstAndThird => hasFirst && !hasSecond && hasThird,
            BaserunnersOption.SecondAndThird => !hasFirst && hasSecond && hasThird,
            BaserunnersOption.RISP => hasSecond || hasThird,
            BaserunnersOption.BasesLoaded => hasFirst && hasSecond && hasThird,
            _ => throw new NotSupportedException<BaserunnersOption>(model)
        };
        return !pass;
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null);

        // The spread builds a new array from the current selection.
        selectionState.Baserunners = [.. Selected];
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null);

        SelectFrom(source.State.Baserunners);
    }
}
