/*
 * Turns the applied filters into summary text for display. Each time the composite filter is
 * published, filters are refreshed or a reset happens, it rebuilds the summary items from the
 * latest composite. The items are the active, available filters other than the team filter that
 * have a non-empty summary. It then sets a count text from them. The team filter gets its own text
 * from the ApplyTeamFilter args. Every change of the item set raises HasItems and marks only the
 * last item with IsLastItem.
 */
using Pelberia.Common;
using Pelberia;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Core.ViewModels.Filters
{
	using Services.StateProvider.Filters;
	using StateProviders;
	using TelvaRia.Core.Extensions;
	using System;
	using System.Collections.Generic;
	using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
	using Extensions;
	using Leaderboards;
	using System.Linq;
	using ReactiveUI;
	using TelvaRia.Model;
	using TelvaRia.Model.DataFilters;
	using TelvaRia.Model.DataFilters.Team;
	using System.Reactive;
	using System.Reactive.Linq;
	using Common;

	public class FiltrationSummaryViewModel : ViewModelBase, IFiltrationSummaryViewModel, IDisposable
	{
		private string _teamSummaryText;
		private string _summaryText;
		private IReadOnlyCollection<FilterDescriptorViewModel> _summaryItems;
		/// <summary>
		/// For example, a 35-character team name is cut to its first 30 characters plus "...",
		/// which gives 33 characters.
		/// </summary>
		private const int TeamNameMaxLength = 30;

		public FiltrationSummaryViewModel(
			ITagReportsStateProvider tagReportsStateProvider,
			IAppliedFilterStateProvider appliedFilterStateProvider)
		{
			this.WhenAnyValue(vm => vm.SummaryItems)
				.SafeSubscribe(_ => OnSummaryItemsChanged())
				.DisposeWith(this);
			
			// CombineLatest waits until every source has produced a value. StartWith gives the
			// reset stream an initial value so it does not hold back the first summary. The
			// selector keeps only the filter, so the other two streams just trigger a rebuild with
			// the latest composite.
			tagReportsStateProvider.CompositeFilter.AsObservable(this, true)
				.CombineLatest(
					appliedFilterStateProvider.FiltersRefreshed.AsObservable(this, true).Select(currentViewName => currentViewName.GetCurrentComponent()),
					appliedFilterStateProvider.ResetAllFilters.AsObservable(this).StartWith(Unit.Default),
					(filter, _, _) => filter)
				.SubscribeDispatched(Refresh)
				.DisposeWith(this);

			appliedFilterStateProvider.ApplyTeamFilter.AsObservable(this, true).SafeSubscribe(OnTeamFilterChanged).DisposeWith(this);
		}
		
		public string TeamSummaryText
		{
			get => _teamSummaryText;
			private set => this.RaiseAndSetIfChanged(ref _teamSummaryText, value);
		}

		public string SummaryText
		{
			get => _summaryText;
			private set => this.RaiseAndSetIfChanged(ref _summaryText, value);
		}

		public IReadOnlyCollection<FilterDescriptorViewModel> SummaryItems
		{
			get => _summaryItems;
			private set => this.RaiseAndSetIfChanged(ref _summaryItems, value);
		}

		/// <summary>
		/// This is a computed value. It does not notify on its own, so OnSummaryItemsChanged raises
		/// its change by hand.
		/// </summary>
		public bool HasItems => SummaryItems?.Any() == true;

		private void Refresh(ICompositeFilter compositeFilter)
		{
			SetSummaryItems(compositeFilter);
			SetSummaryText();
		}

		private void SetSummaryText()
		{
			// SummaryItems is never null here, because SetSummaryItems runs first and always
			// assigns either the empty list or a new list.
			var itemsCount = SummaryItems.Count;

			// For example, 0 items gives "No filters applied", 1 gives "1 filter applied" and 3
			// give "3 filters applied".
			if (itemsCount == 1)
				SummaryText = "1 filter applied";
			else if (itemsCount > 1)
				SummaryText = $"{itemsCount} filters applied";
			else
				SummaryText = "No filters applied";
		}

		private void SetSummaryItems(ICompositeFilter compositeFilter)
		{
			if (compositeFilter == null)
			{
				SummaryItems = FilterDescriptorViewModelList.Empty();
				return;
			}

			SummaryItems = compositeFilter
				.GetActiveAndCurrentlyAvailableFilters()
				.Where(f => f.GetType() != typeof(TeamFilter) && !string.IsNullOrEmpty(f.Summary))
				.Select(f => new FilterDescriptorViewModel(f.Name, f.Summary, f.ShortSummary))
				.ToFilterDescriptorList();
		}

		private void OnTeamFilterChanged(TeamFilterArgs args)
		{
			// Null args, a null filter and an empty filter all clear the team text.
			if (args?.Filter?.IsEmpty ?? true)
			{
				TeamSummaryText = string.Empty;
				return;
			}

			var filterName = args.Defensive ? "Defense" : "Offense";

			// The result reads as the season name, the trimmed team name, then " - Defense" or " -
			// Offense".
			TeamSummaryText = $"{args.Season.Name} {GetTrimmedText(args.Team.Name, TeamNameMaxLength)} - {filterName}";
		}

		private string GetTrimmedText(string text, int maxLength)
		{
			// Null or empty text is returned unchanged, as is text at or under the limit.
			if (string.IsNullOrEmpty(text) || (text.Length <= maxLength))
				return text;

			return text.Substring(0, maxLength) + "...";
		}

		private void OnSummaryItemsChanged()
		{
			this.RaisePropertyChanged(nameof(HasItems));

			if (SummaryItems?.Any() == true)
			{
				// The flag is set on the last item, and any other item still carrying it is
				// cleared, so at most one item is marked.
				var last = SummaryItems.Last();
				last.IsLastItem = true;
				SummaryItems.Except(last).Where(i => i.IsLastItem).DoNow(i => i.IsLastItem = false);
			}
		}
	}
}
