/*
 * Filters multi-game at-bat events by a fielder's touch order. It offers facets from 1 through the
 * largest touch order seen in the loaded events, or 1 through 12 when none are loaded.
 * BuildDistinctValues records that upper bound in _maxAllowedValue and IsFiltered enforces it, so
 * facets must be created before values are tested. Selections persist through
 * DataFilterSelectionState.FielderTouchOrders.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Model.MultiGame;
using System.Reactive.Linq;
using ModelContract = System.ModelContract;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class FielderTouchOrderFilter : DataFilterValueFacetGroup<int>
{
    private const int DefaultMin = 1;
    private const int DefaultMax = 12;

    private readonly DataFilter _dataFilter;
    /// <summary>
    /// Upper bound accepted by IsFiltered. Until CreateFacets runs it is 1, so only touch order 1
    /// passes the range check.
    /// </summary>
    private int _maxAllowedValue = DefaultMin;

    internal FielderTouchOrderFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, int>(IsFiltered));

        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary => $"{Environment.NewLine}{DataFilterResources.FielderTouchOrder}: {base.Summary}";

    public override string ShortSummary => base.ShortSummary ?? "";

    public IEnumerable<EntityId> SelectedFielderIds => _dataFilter.SelectedFielderIds;

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
        var v = BuildDistinctValues(items);

        base.CreateFacets(v, preserveSelection);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null);

        selectionState!.FielderTouchOrders = [.. Selected];
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null);

        SelectFrom(source!.State.FielderTouchOrders);
    }

    protected override IEnumerable<int> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        if (items is not null && items.Any())
        {
            var fielders = items.SelectMany(p => p.Fielders);

            int touchOrderMax = 1;

            if (fielders.Any())
            {
                touchOrderMax = fielders.Max(f => f.TouchOrder);
            }

            // Count of values from DefaultMin up to touchOrderMax. With a largest touch order of 4
            // this is 4, giving facets 1, 2, 3 and 4.
            _maxAllowedValue = touchOrderMax - DefaultMin + 1;
        }
        else
        {
            // With no events, the facets cover 1 to 12.
            _maxAllowedValue = DefaultMax;
        }

        return Enumerable.Range(DefaultMin, _maxAllowedValue);
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, int value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // A value outside the facets last built raises an exception instead of being treated as
        // filtered.
        if (value < DefaultMin || value > _maxAllowedValue)
        {
            throw new ArgumentException($"FielderTouchOrderFilter.IsFiltered value {value} is outside allowed [{DefaultMin}, {_maxAllowedValue}] range.");
        }

        // Events that IsPracticeSessionFiltered rejects for the current mode, the game's session
        // type and Warmup are excluded before touch order is checked.
        if (DataFilterExtensions.IsPracticeSessionFiltered(_dataFilter.Mode, atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Warmup)) return true;

        if (SelectedFielderIds.IsEmpty())
        {
            return atBatEvent.Fielders.All(f => f.TouchOrder != value);
        }

        // With fielders chosen, only touches by a fielder whose player id matches a selected id
        // count toward keeping the event.
        return !atBatEvent.Fielders.Any(f => SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) && f.TouchOrder == value);
    }
}
