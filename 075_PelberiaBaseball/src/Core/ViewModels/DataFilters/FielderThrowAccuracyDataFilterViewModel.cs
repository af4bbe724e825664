/*
 * Exposes each of the six throw-accuracy facets of the current model's fielder throw accuracy
 * filter as its own selectable property for binding. Each getter looks through AllFacets for the
 * facet whose Model equals one ThrowAccuracy value. When the model is replaced, all six are
 * announced as changed. A subscription to the facet collection's Changed stream re-announces them,
 * and it is disposed together with that model.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class FielderThrowAccuracyDataFilterViewModel : DataFilterViewModelBase
{
    public FielderThrowAccuracyDataFilterViewModel(IDataFilterStateProvider stateProvider)
        : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.FielderThrowAccuracy;

    /// <summary>
    /// With no model the ?. makes the whole chain return null; with a model, First throws if no
    /// facet carries the requested value.
    /// </summary>
    public ISelectableModel OnTarget => Model?.FielderThrowAccuracyFilter.AllFacets
        .Cast<ISelectableModel<ThrowAccuracy>>()
        .First(o => o.Model == ThrowAccuracy.OnTarget);

    public ISelectableModel Offline => Model?.FielderThrowAccuracyFilter.AllFacets
        .Cast<ISelectableModel<ThrowAccuracy>>()
        .First(o => o.Model == ThrowAccuracy.NotOnTarget);

    public ISelectableModel Left => Model?.FielderThrowAccuracyFilter.AllFacets
        .Cast<ISelectableModel<ThrowAccuracy>>()
        .First(o => o.Model == ThrowAccuracy.WideLeft);

    public ISelectableModel Right => Model?.FielderThrowAccuracyFilter.AllFacets
        .Cast<ISelectableModel<ThrowAccuracy>>()
        .First(o => o.Model == ThrowAccuracy.WideRight);

    public ISelectableModel High => Model?.FielderThrowAccuracyFilter.AllFacets
        .Cast<ISelectableModel<ThrowAccuracy>>()
        .First(o => o.Model == ThrowAccuracy.High);

    public ISelectableModel Low => Model?.FielderThrowAccuracyFilter.AllFacets
        .Cast<ISelectableModel<ThrowAccuracy>>()
        .First(o => o.Model == ThrowAccuracy.Low);

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        // Raised at once because every getter now reads a different model, even if no facet ever
        // changes.
        RaiseChanged();

        Model?.FielderThrowAccuracyFilter.AllFacets.Changed
            .Subscribe(_ => RaiseChanged())
            .DisposeWithModel(this);
    }

    private void RaiseChanged()
    {
        this.RaisePropertiesChanged(
            nameof(OnTarget),
            nameof(Offline),
            nameof(Left),
            nameof(Right),
            nameof(High),
            nameof(Low));
    }
}
