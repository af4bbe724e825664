using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using Avalonia.Controls;
using Pelberia.Common;
using ReactiveUI;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// What the start and end date filters share: the one picked date of their facet group, the days the
/// picker may offer and the value to go back to when the filter is left without applying.
/// </summary>
public abstract class GameDateDataFilterViewModelBase : DataFilterViewModelBase
{
    protected GameDateDataFilterViewModelBase(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    /// <summary>The model's date filter this entry edits.</summary>
    protected abstract DataFilterValueFacetGroup<DateTime>? DateFilter { get; }

    private bool _shouldUpdateDisabledDates = true;
    private DateTime? _initialValue;

    /// <summary>Raised when the date bounds may have moved, so the picker drops its blackout dates.</summary>
    public event EventHandler? ResetDisabledDates;

    /// <summary>True until the picker has taken the blackout dates of the current bounds.</summary>
    public bool ShouldUpdateDisabledDates => _shouldUpdateDisabledDates;

    public DateTime? Date => DateFilter is { } f && f.Selected.Any() ? f.Selected.First() : null;

    /// <summary>The first day the picker offers.</summary>
    public abstract DateTime MinDate { get; }

    /// <summary>The last day the picker offers.</summary>
    public abstract DateTime MaxDate { get; }

    /// <summary>The days outside [MinDate, MaxDate], which the picker may not offer.</summary>
    public IEnumerable<CalendarDateRange> GetDisabledDates()
    {
        _shouldUpdateDisabledDates = false;
        var ranges = new List<CalendarDateRange>();
        if (MinDate.Date > DateTime.MinValue.Date)
            ranges.Add(new CalendarDateRange(DateTime.MinValue, MinDate.Date.AddDays(-1)));
        if (MaxDate.Date < DateTime.MaxValue.Date)
            ranges.Add(new CalendarDateRange(MaxDate.Date.AddDays(1), DateTime.MaxValue));
        return ranges;
    }

    /// <summary>Makes the given date the filter's one selected date; null clears it.</summary>
    public void UpdateModel(DateTime? date)
    {
        if (DateFilter is not { } filter)
            return;
        filter.Reset();
        if (date is { } d)
            (filter.ContainsFacet(d) ? filter.GetFacet(d) : filter.AddFacet(d)).IsSelected = true;
        this.RaisePropertyChanged(nameof(Date));
    }

    /// <summary>Puts back the date the filter had when it was opened.</summary>
    public void RestoreInitialValue() => UpdateModel(_initialValue);

    internal override void OnNavigated(DataFilterMenuItem menuItem)
    {
        // The other date filter and the data may have changed since the last visit.
        _initialValue = Date;
        _shouldUpdateDisabledDates = true;
        ResetDisabledDates?.Invoke(this, EventArgs.Empty);
        base.OnNavigated(menuItem);
        this.RaisePropertyChanged(nameof(Date));
    }

    /// <summary>The dates of a date filter's facets: the data's bound date and any chosen one.</summary>
    protected static IEnumerable<DateTime> FacetDates(IFilterFacetGroup<IMultiGameAtBatEvent>? filter) =>
        filter?.AllFacets.Cast<ISelectableModel<DateTime>>().Select(f => f.Model) ?? [];
}
