using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// One range of a range filter as the user edits it: Minimum and Maximum show the facet's bounds
/// converted by LocalizeValue (e.g. into the current velocity unit) and write back through
/// LocalizeValueBack.
/// </summary>
public abstract class DoubleRangeFacetViewModel : ViewModelBase<RangeFilterFacet<double>>
{
    protected DoubleRangeFacetViewModel(RangeFilterFacet<double> model)
        : base(model)
    {
        model.WhenAnyValue(m => m.Minimum).Skip(1).Subscribe(_ => this.RaisePropertyChanged(nameof(Minimum))).DisposeWith(this);
        model.WhenAnyValue(m => m.Maximum).Skip(1).Subscribe(_ => this.RaisePropertyChanged(nameof(Maximum))).DisposeWith(this);
    }

    public double Minimum
    {
        get => LocalizeValue(Model.Minimum);
        set => Model.Minimum = LocalizeValueBack(value);
    }

    public double Maximum
    {
        get => LocalizeValue(Model.Maximum);
        set => Model.Maximum = LocalizeValueBack(value);
    }

    protected virtual double LocalizeValue(double value) => value;

    protected virtual double LocalizeValueBack(double value) => value;
}
