using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Common;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>
/// One range of the tilt filter as the user edits it: Minimum and Maximum are the facet's time
/// bounds (the clock face of the spin tilt), read and written as they are stored.
/// </summary>
public sealed class TimeSpanRangeFacetViewModel : ViewModelBase<RangeFilterFacet<TimeSpan>>
{
    public TimeSpanRangeFacetViewModel(RangeFilterFacet<TimeSpan> model)
        : base(model)
    {
        model.WhenAnyValue(m => m.Minimum).Skip(1).Subscribe(_ => this.RaisePropertyChanged(nameof(Minimum))).DisposeWith(this);
        model.WhenAnyValue(m => m.Maximum).Skip(1).Subscribe(_ => this.RaisePropertyChanged(nameof(Maximum))).DisposeWith(this);
    }

    public TimeSpan Minimum
    {
        get => Model.Minimum;
        set => Model.Minimum = value;
    }

    public TimeSpan Maximum
    {
        get => Model.Maximum;
        set => Model.Maximum = value;
    }
}
