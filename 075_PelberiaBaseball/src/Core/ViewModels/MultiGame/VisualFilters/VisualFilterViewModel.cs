/*
 * Base view model that keeps a visual filter model in step with the shared chart state and reports
 * the user's facet selections. When data loads for this filter, its facets are rebuilt from the
 * raw pitch source. Applied data filters and velocity unit changes refresh facet state from the
 * chart's pitches. A throttled IsSelected change on a facet applies the filter, sends it back
 * through the chart state and may record telemetry. The chart is cast to ZoneSprayChart in several
 * places, so the model's chart is expected to be of that type.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using VisualFilter = Pelberia.Baseball.Model.MultiGame.VisualFilters.VisualFilter;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Filtering;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame.VisualFilters;

public abstract class VisualFilterViewModel : ViewModelBase<VisualFilter>
{
    private readonly IMultiEntityStateProvider _chartState;
    private readonly ILocalizationService _localization;

    protected VisualFilterViewModel(
        IMultiEntityStateProvider chartState,
        ILocalizationService localization,
        ILocalizationStateProvider localizationState)
    {
        ArgumentNullException.ThrowIfNull(chartState);
        ArgumentNullException.ThrowIfNull(localization);
        ArgumentNullException.ThrowIfNull(localizationState);

        _chartState = chartState;
        _localization = localization;

        // A velocity unit change re-evaluates the facets against the chart's pitches and raises
        // VelocityMeasure so the label shows the new unit.
        localizationState.CurrentMeasureVelocityChanged.Listen(this, () =>
        {
            Model?.UpdateState(((ZoneSprayChart) Model.Chart).Pitches);
            this.RaisePropertyChanged(nameof(VelocityMeasure));
        }).DisposeWith(this);
    }

    protected override void Initialize()
    {
        base.Initialize();

        // The chart state is shared by every filter, so the Where clause handles only events whose
        // VisualFilter is this view model's own model.
        _chartState.DataLoaded.AsObservable(this)
            .Where(c => Model != null && c?.VisualFilter == Model)
            .Subscribe(v => Model.CreateFacets(v.Pitches.Source))
            .DisposeWith(this);

        _chartState.DataFilterApplied.AsObservable(this)
            .Where(c => Model != null && c?.VisualFilter == Model)
            .Subscribe(v => Model.UpdateState(v.Pitches))
            .DisposeWith(this);
    }

    private void OnVisualFilterChanged(IFilterFacet<IAtBatEventWrapper> changedFacet)
    {
        if (changedFacet is not ISelectableModel selectable)
            return;

        if (Model?.Chart is not ZoneSprayChart chart)
            return;

        DataFilterMode? chartFilterMode = MultiEntityTelemetryHelper.ResolveChartDataFilterMode(chart);
        string visualFilterType = MultiEntityTelemetryHelper.ResolveVisualFilterTelemetryId(Model, changedFacet);
        IFilterFacetGroup<IAtBatEventWrapper>? visualFilterGroup = GetVisualFilterGroup(changedFacet) as IFilterFacetGroup<IAtBatEventWrapper>;
        // Counts selected facets in the facet's group, for example 2 of 3, and falls back to 0
        // when no group is found.
        int selectedValues = visualFilterGroup?.AllFacets.Count(f => f is ISelectableModel { IsSelected: true }) ?? 0;
        // With no group found, every value is treated as selected.
        bool allValuesSelected = visualFilterGroup?.IsEmpty ?? true;

        // The filter is applied before Send, so listeners receive a model whose filter already
        // reflects the change.
        Model.ApplyFilter();
        _chartState.VisualFilterChanged.Send(Model);

        // Telemetry needs both a chart filter mode and a filter type, so the change is applied and
        // sent to the chart but not tracked when either cannot be resolved.
        if (chartFilterMode is null || string.IsNullOrWhiteSpace(visualFilterType))
            return;

        string action = MultiEntityTelemetryHelper.ResolveVisualFilterAction(
            selectable.IsSelected,
            allValuesSelected,
            selectedValues);
        MultiEntityTelemetryHelper.TrackTabAction(
            chartFilterMode.Value,
            "visualFilters.applied",
            "User applied visual filter",
            visualFilterType,
            action);
    }

    /// <summary>
    /// Returns the first filter whose facets contain this facet, or null. Model must be non-null,
    /// which the caller has already checked.
    /// </summary>
    private IVisualFilter? GetVisualFilterGroup(IFilterFacet<IAtBatEventWrapper> facet)
    {
        // Find which group contains this facet
        foreach (IVisualFilter filter in Model.Filters)
        {
            if (filter is IFilterFacetGroup<IAtBatEventWrapper> group &&
                group.AllFacets.Contains(facet))
            {
                return filter;
            }
        }

        return null;
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        if (Model is null)
            return;

        // A model with no facets is built from the chart's raw pitches and then given their
        // current state, so it is populated without waiting for DataLoaded.
        if (Model.IsEmpty)
        {
            Model.CreateFacets(((ZoneSprayChart) Model.Chart).Pitches.Source);
            Model.UpdateState(((ZoneSprayChart) Model.Chart).Pitches);
        }

        // The subscription is disposed with the model, so a replaced model stops raising changes
        // here.
        Model.FacetChanged.Where(e => e.PropertyName == nameof(ISelectableModel.IsSelected))
            .ThrottleOnUIMiddle()
            .Subscribe(e => OnVisualFilterChanged(e.Sender))
            .DisposeWithModel(this);
    }

    public string VelocityMeasure => $"{Master.Velocity} ({_localization.MeasureVelocityText})";
}
