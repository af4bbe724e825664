/*
 * Mirrors two flags, Possession and NonPossession, between this view model and the filter model,
 * and gives the base no facet service. Flag changes in the view model reach whatever Model is
 * current through subscriptions made once. Model changes come back through subscriptions renewed
 * with each model. Initialization switches Possession on and applies the filter.
 */
using System;
using ReactiveUI;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.DataFilters.Possession;

namespace TelvaRia.Core.ViewModels.Filters.Possession;

public class PossessionFilterViewModel : FilterViewModelBase<PossessionFilter>
{
    private bool _possession;

    private bool _nonPossession;

    public PossessionFilterViewModel(
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory)
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, null)
    {
        // Each lambda reads Model when a flag changes, so these subscriptions hold across model
        // swaps and are disposed with the view model.
        ConfigureModelToViewModelBinding();
    }

    public bool Possession
    {
        get => _possession;
        set => this.RaiseAndSetIfChanged(ref _possession, value);
    }

    public bool NonPossession
    {
        get => _nonPossession;
        set => this.RaiseAndSetIfChanged(ref _nonPossession, value);
    }

    public override void OnInitialized()
    {
        base.OnInitialized();

        // Setting Possession before ApplyFilter puts the flag into the model first, through the
        // constructor subscription.
        Possession = true;
        ApplyFilter();
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        // Model-to-view subscriptions are added on every model change; the previous model's pair
        // is released when the model changes.
        ConfigureViewModelToModelBinding();
    }

    private void ConfigureModelToViewModelBinding()
    {
        this
            .WhenAnyValue(vm => vm.Possession)
            .Subscribe(v => Model.Possession = Possession)
            .DisposeWith(this);

        this
            .WhenAnyValue(vm => vm.NonPossession)
            .Subscribe(v => Model.NonPossession = NonPossession)
            .DisposeWith(this);
    }

    /// <summary>
    /// Copies the model's flags into the view model. Writing an equal value through
    /// RaiseAndSetIfChanged raises nothing, which ends the two-way loop.
    /// </summary>
    private void ConfigureViewModelToModelBinding()
    {
        Model
            .WhenAnyValue(m => m.Possession)
            .Subscribe(v => Possession = Model.Possession)
            .DisposeWithModel(this);

        Model
            .WhenAnyValue(m => m.NonPossession)
            .Subscribe(v => NonPossession = Model.NonPossession)
            .DisposeWithModel(this);
    }
}
