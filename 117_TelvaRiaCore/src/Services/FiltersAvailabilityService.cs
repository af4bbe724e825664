/*
 * Refreshes one or many data filters against the current application context, then broadcasts that
 * filters were refreshed. The context combines the app component derived from the current view
 * name with whether the cumulative box score reports set is selected. The collection variant
 * builds the context once and shares it across all filters.
 */
using TelvaRia.Core.Services.Tags.BuiltinReports;
using Pelberia;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using System.Collections.Generic;

namespace TelvaRia.Core.Services;

public class FiltersAvailabilityService(
	ITagReportsStateProvider tagReportsStateProvider, 
	IApplicationStateProvider applicationStateProvider,
	IAppliedFilterStateProvider appliedFilterStateProvider) 
	: IFiltersAvailabilityService
{
	public void UpdateFilterAvailability(IDataFilter dataFilter) {
		dataFilter.RefreshFilter(GetFilterContext());
		EmitFiltersRefreshedSignal();
	}

	public void UpdateFiltersAvailability(IReadOnlyCollection<IDataFilter> dataFilters) {
		var filterContext = GetFilterContext();
		dataFilters.DoNow(dataFilter => dataFilter.RefreshFilter(filterContext));
		// The refreshed signal is sent once per call, after every filter has been refreshed.
		EmitFiltersRefreshedSignal();
	}

	private FilterRefreshContext GetFilterContext() {
		// Box score mode is detected by the selected reports set key equal to the
		// cumulative box score report key.
		var isBoxScoreSelected = tagReportsStateProvider.ReportsSetSelected.GetCurrentOrDefault() == CustomReportConstants.ReportKeys.CumulativeBoxScore; 
		var currentView = applicationStateProvider.CurrentView.GetCurrentOrDefault();
		// Any view name other than these four, including a null one, maps to AppComponent.Null.
		var currentComponent = currentView switch {
			"Multigame" => AppComponent.Multigame,
			"AdvancedTaggingMain" or "Leaderboards" or "TagQueryBuilder" => AppComponent.AdvancedTagging, 
			_ => AppComponent.Null
		};
		return new FilterRefreshContext(currentComponent, isBoxScoreSelected);
	}

	private void EmitFiltersRefreshedSignal() {
		var currentView = applicationStateProvider.CurrentView.GetCurrentOrDefault();
		// The signal carries the current view name, read again at send time.
		appliedFilterStateProvider.FiltersRefreshed.Send(currentView);
	}
}
