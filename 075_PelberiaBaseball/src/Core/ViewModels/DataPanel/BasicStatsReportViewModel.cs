/*
 * Turns a BasicStatsReport into seven observable lists of line view models, one per distribution
 * table. Whenever the model changes, OnModelChanged clears every list and refills it from
 * Model.Results. Rows go to a list by their DistributionTable value, and each table has its own
 * sort, mostly by descending total count. Each line view model receives this report as its parent,
 * plus the localization services.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataPanel.BasicStats;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;
using IConfigurationProvider = Pelberia.Baseball.Core.Services.IConfigurationProvider;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

/// <summary>
/// The BasicStatsReportViewModel.
/// </summary>
public class BasicStatsReportViewModel : ReportViewModel<BasicStatsReport>
{
	private readonly ILocalizationStateProvider _localizationStateProvider;
	private readonly ILocalizationService _localization;
	private readonly IConfigurationProvider _configurationProvider;

	/// <summary>
	/// Change tracking makes each list report changes inside its items, not only additions and
	/// removals, for items that raise property-change notifications.
	/// </summary>
	public IReactiveList<BasicStatsReportLineViewModel> PitchesResults { get; } = new ReactiveList<BasicStatsReportLineViewModel> { ChangeTrackingEnabled = true };
	public IReactiveList<BasicStatsReportLineViewModel> PitchTypeResults { get; } = new ReactiveList<BasicStatsReportLineViewModel> { ChangeTrackingEnabled = true };
	public IReactiveList<BasicStatsReportLineViewModel> PitchResultResults { get; } = new ReactiveList<BasicStatsReportLineViewModel> { ChangeTrackingEnabled = true };
	public IReactiveList<BasicStatsReportLineViewModel> BIPTypeResults { get; } = new ReactiveList<BasicStatsReportLineViewModel> { ChangeTrackingEnabled = true };
	public IReactiveList<BasicStatsReportLineViewModel> BuntBipTypeResults { get; } = new ReactiveList<BasicStatsReportLineViewModel> { ChangeTrackingEnabled = true };
	public IReactiveList<BasicStatsReportLineViewModel> BipResultResults { get; } = new ReactiveList<BasicStatsReportLineViewModel> { ChangeTrackingEnabled = true };
	public IReactiveList<BasicStatsReportLineViewModel> NonBipResultResults { get; } = new ReactiveList<BasicStatsReportLineViewModel> { ChangeTrackingEnabled = true };

	public BasicStatsReportViewModel(
		IDataService dataProvider,
		INavigationStateProvider navigationStateProvider,
		INotificationService notificationService,
		IDataPanelStateProvider dataPanelState,
		IDataFilterStateProvider dataFilterState,
		ILocalizationStateProvider localizationStateProvider,
		ILocalizationService localization,
		IConfigurationProvider configurationProvider) :
		base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
	{
		// A null dependency throws at construction, before OnModelChanged could ever use it.
		_localizationStateProvider = localizationStateProvider ?? throw new ArgumentNullException(nameof(localizationStateProvider));
		_localization = localization ?? throw new ArgumentNullException(nameof(localization));
		_configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
	}

	/// <summary>
	/// This is read from the localization service on every access, so it follows the current
	/// velocity unit rather than a value captured at construction.
	/// </summary>
	public MeasureVelocity MeasureVelocity => _localization.MeasureVelocity;

	public override void SetModel(object model)
	{
		// A model of any other type is ignored without error, so the previous model and its lists
		// stay in place.
		if (model is not BasicStatsReport)
		{
			return;
		}
		base.SetModel(model);
	}

	protected override void OnModelChanged()
	{
		base.OnModelChanged();

		// A null model returns before clearing, so the last report's rows remain.
		if (Model is null)
		{
			return;
		}

		// Every list is emptied first; without this, a new report would be appended to the old
		// rows.
		PitchesResults.Clear();
		PitchTypeResults.Clear();
		PitchResultResults.Clear();
		BIPTypeResults.Clear();
		BuntBipTypeResults.Clear();
		BipResultResults.Clear();
		NonBipResultResults.Clear();

		// Pitches rows keep their order from Model.Results and are not sorted.
		PitchesResults.AddRange(Model.Results
			.Where(r => r.DistributionTable == BasicStatsReportRows.DistributionTable.Pitches)
			.Select(r => new BasicStatsReportLineViewModel(this, r, _localizationStateProvider, _localization)));

		// Rows sort by pitch-type total in descending order. Equal totals are ordered by the pitch
		// type's sort index for the current sport, except the value -1, which is used as its own
		// key instead of being cast to PitchType.
		PitchTypeResults.AddRange(Model.Results
			.Where(r => r.DistributionTable == BasicStatsReportRows.DistributionTable.PitchType)
			.OrderByDescending(r => r.PitchTypeRes.PitchTypeTotal.Count)
			.ThenBy(t => (int)t.BasicStatsReportRowsPitchType == -1 ? -1 : ((PitchType)t.BasicStatsReportRowsPitchType).GetTypeSortIndex(_configurationProvider.IsBaseball))
			.Select(r => new BasicStatsReportLineViewModel(this, r, _localizationStateProvider, _localization)));

		PitchResultResults.AddRange(Model.Results
			.Where(r => r.DistributionTable == BasicStatsReportRows.DistributionTable.PitchResult)
			.OrderByDescending(r => r.PitchResultRes.Total.Count)
			.Select(r => new BasicStatsReportLineViewModel(this, r, _localizationStateProvider, _localization)));

		BIPTypeResults.AddRange(Model.Results
			.Where(r => r.DistributionTable == BasicStatsReportRows.DistributionTable.BipType)
			.OrderByDescending(r => r.BipTypeRes.Total.Count)
			.Select(r => new BasicStatsReportLineViewModel(this, r, _localizationStateProvider, _localization)));

		BuntBipTypeResults.AddRange(Model.Results
			.Where(r => r.DistributionTable == BasicStatsReportRows.DistributionTable.BuntBipType)
			.OrderByDescending(r => r.BuntBipTypeRes.Total.Count)
			.Select(r => new BasicStatsReportLineViewModel(this, r, _localizationStateProvider, _localization)));

		// Rows are grouped by category in descending order, then by total in descending order,
		// then by the enum value in ascending order, so equal totals within a category keep a
		// fixed order.
		BipResultResults.AddRange(Model.Results
			.Where(r => r.DistributionTable == BasicStatsReportRows.DistributionTable.BipResult)
			.OrderByDescending(t => BasicStatsReportRows.BipResultGetCategory(t.BasicStatsReportRowsBipResult))
			.ThenByDescending(t => t.BipResultRes.Total.Count)
			.ThenBy(t => t.BasicStatsReportRowsBipResult)
			.Select(r => new BasicStatsReportLineViewModel(this, r, _localizationStateProvider, _localization)));

		// LINQ ordering is stable, so rows with equal totals keep their order from Model.Results.
		NonBipResultResults.AddRange(Model.Results
			.Where(r => r.DistributionTable == BasicStatsReportRows.DistributionTable.NonBipResult)
			.OrderByDescending(r => r.NonBipResultRes.Total.Count)
			.Select(r => new BasicStatsReportLineViewModel(this, r, _localizationStateProvider, _localization)));
	}
}
