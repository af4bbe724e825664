/*
 * Builds the ball-in-play report table as a flat, observable list of row view models. Each pitch
 * type has a summary row that can expand into child rows broken down by zone and by AVG/SLG/BABIP.
 * When the model changes, the list is rebuilt either from the report's results or from a saved
 * layout. Changes to row properties drive expanding, collapsing and replacing rows. After each
 * change the whole list is copied back into the model's saved results, so the layout survives a
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class BallInPlayReportViewModel : ReportViewModel<BallInPlayReport>
	{
		private readonly ILocalizationStateProvider _localizationStateProvider;
		private readonly ILocalizationService _localization;
		private readonly IConfigurationProvider _configurationProvider;

		/// <summary>
		/// ChangeTrackingEnabled makes ItemChanged fire when a property on a contained row changes,
		/// and all three constructor subscriptions depend on that.
		/// </summary>
		public IReactiveList<BallInPlayReportLineViewModel> Results { get; } =
			new ReactiveList<BallInPlayReportLineViewModel> { ChangeTrackingEnabled = true };

		public BallInPlayReportViewModel(
			IDataService dataProvider,
			INavigationStateProvider navigationStateProvider,
			INotificationService notificationService,
			IDataPanelStateProvider dataPanelState,
			IDataFilterStateProvider dataFilterState,
			ILocalizationStateProvider localizationStateProvider,
			ILocalizationService localization,
			IConfigurationProvider configurationProvider)
			: base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
		{
			_localizationStateProvider = localizationStateProvider ?? throw new ArgumentNullException(nameof(localizationStateProvider));
			_localization = localization ?? throw new ArgumentNullException(nameof(localization));
			_configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));

			// Each handler reacts to one row property, applies the change to the list and then
			// saves the whole list, so SavedResults matches the rows as they are displayed.
			Results
				.ItemChanged
				.Where(e => e.PropertyName == nameof(BallInPlayReportLineViewModel.IsExpanded))
				.Subscribe(e =>
				{
					OnExpanded(e.Sender, e.Sender.IsExpanded);
					SaveResults();
				});

			Results
				.ItemChanged
				.Where(e => e.PropertyName == nameof(BallInPlayReportLineViewModel.IsSelectedZone))
				.Subscribe(e =>
				{
					OnReplaceRowsAll(e.Sender, e.Sender.IsSelectedZone);
					SaveResults();
				});

			Results
				.ItemChanged
				.Where(e => e.PropertyName == nameof(BallInPlayReportLineViewModel.IsSelectedAvgSlgBabip))
				.Subscribe(e =>
				{
					OnReplaceRowsAvgSlgBabip(e.Sender, e.Sender.IsSelectedAvgSlgBabip);
					SaveResults();
				});
		}

		public MeasureVelocity MeasureVelocity => _localization.MeasureVelocity;

		public override void SetModel(object model)
		{
			base.SetModel(model);
		}

		protected override void OnModelChanged()
		{
			base.OnModelChanged();

			if (Model is null)
			{
				return;
			}

			InitResults();
		}

		private void InitResults()
		{
			Results.Clear();

			// Without a saved layout, only summary rows (those without the PitchType flag) are
			// shown. They are sorted by pitch count, highest first, and ties are broken by the
			// pitch type's sort index for the current sport.
			if (Model.SavedResults.Any() is false)
			{
				Results.AddRange(
					Model.Results
						.Where(r => !r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType))
						.OrderByDescending(r => r.Pitches.Count)
						.ThenBy(r => ((PitchType)r.ReportPitchType).GetTypeSortIndex(_configurationProvider.IsBaseball))
						.Select(r => new BallInPlayReportLineViewModel(this, r, _localizationStateProvider,
							_localization)));

				return;
			}

			// A saved layout is restored row for row, including any child rows that were expanded
			// when it was saved.
			Results.AddRange(
				Model.SavedResults.Select(r => new BallInPlayReportLineViewModel(this, r, _localizationStateProvider,
					_localization)));
			// IsExpanded is set with notifications suppressed. Otherwise each change would reach
			// the ItemChanged handler and insert children next to the child rows already restored
			// above.
			using (Results.SuppressChangeNotifications())
			{
				Results.DoNow(d =>
				{
					// A row counts as expanded when the saved layout holds a child row of its
					// pitch type in one of two cases: in the Zone breakdown, or in the ChaseZone
					// breakdown showing SLG zone, SLG or BABIP.
					d.IsExpanded = Model.SavedResults
						.Where(w => w.ReportPitchType.Equals(d.Model.ReportPitchType))
						.Where(w => w.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType))
						.Where(w => w.SelectedZone == ZoneAvg.Zone ||
								w.SelectedZone == ZoneAvg.ChaseZone && (w.SelectedAvgSlgBabip == ZoneAvg.SlgZone || w.SelectedAvgSlgBabip == ZoneAvg.Slg ||
								w.SelectedAvgSlgBabip == ZoneAvg.Babip)).Any();
				});
			}
		}

		/// <summary>
		/// Replaces the saved layout with the current rows' models in display order, which is what
		/// InitResults restores on the next model change.
		/// </summary>
		private void SaveResults()
		{
			Model.SavedResults.Clear();
			Model.SavedResults.AddRange(Results.Select(s => s.Model));
		}

		private void OnExpanded(BallInPlayReportLineViewModel viewModel, bool expanded)
		{
			// Only summary rows expand and collapse; changes on child rows are ignored here.
			if (viewModel.IsPitchType)
			{
				return;
			}

			int index = Results.IndexOf(viewModel);
			// Expanding inserts the child rows of the summary's pitch type directly below it.
			// These are the rows in the Zone breakdown with Avg or SlgZone selected, ordered by
			// ZoneAvg.
			if (viewModel.IsExpanded)
			{
				//Expand
				Results.InsertRange(
					index + 1,
					Model.Results
						.Where(r => r.ReportPitchType.Equals(viewModel.Model.ReportPitchType) &&
									r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType) &&
									r.SelectedZone == ZoneAvg.Zone &&
									(r.SelectedAvgSlgBabip == ZoneAvg.Avg || r.SelectedAvgSlgBabip == ZoneAvg.SlgZone))
						.OrderBy(r => r.ZoneAvg)
						.Select(r => new BallInPlayReportLineViewModel(this, r, _localizationStateProvider,
							_localization)));

				return;
			}

			// Collapsing removes as many rows after the summary as there are child rows of its
			// pitch type in the list. This relies on those children sitting directly below the
			// summary.
			int count = Results.Count(vm => vm.Model.ReportPitchType.Equals(viewModel.Model.ReportPitchType) &&
											vm.Model.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType));

			Results.RemoveRange(
				index + 1,
				count);
		}

		private void OnReplaceRowsAll(BallInPlayReportLineViewModel viewModel, ZoneAvg zone)
		{
			if (viewModel.IsPitchType is false)
			{
				return;
			}

			int index = Results.IndexOf(viewModel);
			if (index is -1)
			{
				return;
			}

			// Acts only on the first child (the row whose predecessor is the summary) and only
			// when the zone really changes. Example: summary at 3, children at 4 and 5. A zone
			// change on row 4 replaces row 4 with the new zone's Avg result, and replaces row 5
			// with the new zone's result for the statistic row 5 currently shows.
			if (viewModel.Model.SelectedZone.Equals(zone) || Results[index - 1].IsPitchType)
			{
				return;
			}

			Results[index] = new BallInPlayReportLineViewModel(this,
				Model.Results
					.Single(r => r.ReportPitchType.Equals(viewModel.Model.ReportPitchType) &&
								r.SelectedZone == zone &&
								r.SelectedAvgSlgBabip == ZoneAvg.Avg), _localizationStateProvider,
				_localization);
			Results[index + 1] = new BallInPlayReportLineViewModel(this,
				Model.Results
					.Single(r => r.ReportPitchType.Equals(viewModel.Model.ReportPitchType) &&
								r.SelectedZone == zone &&
								r.SelectedAvgSlgBabip == Results[index + 1].IsSelectedAvgSlgBabip), _localizationStateProvider,
				_localization);
		}

		private void OnReplaceRowsAvgSlgBabip(BallInPlayReportLineViewModel viewModel, ZoneAvg avgSlgBabip)
		{
			if (viewModel.IsPitchType is false)
			{
				return;
			}

			int index = Results.IndexOf(viewModel);
			if (index is -1)
			{
				return;
			}

			// Acts only on the second child, two rows below the summary, and never on an Avg row.
			// The row keeps its view model instance but gets the result matching the zone of the
			// row above and the newly selected statistic.
			if (viewModel.Model.SelectedAvgSlgBabip == ZoneAvg.Avg ||
				(viewModel.IsSelectedAvgSlgBabip.Equals(avgSlgBabip) is false || Results[index - 2].IsPitchType))
			{
				return;
			}

			Results.ElementAt(index).Model = Model.Results
				.Single(r => r.ReportPitchType.Equals(viewModel.Model.ReportPitchType) &&
							r.SelectedZone == Results[index - 1].Model.SelectedZone &&
							r.SelectedAvgSlgBabip == avgSlgBabip);
		}
	}
