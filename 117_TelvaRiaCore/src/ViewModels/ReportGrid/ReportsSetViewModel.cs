/*
 * Keeps an editable set of report rows in step with a list of selected tags. The constructor
 * passes a new list to the base class and keeps it as a field, so the add, clear, clone and remove
 * calls all edit that one list. AddOrReplaceTag either puts in an empty row or fetches report data
 * for a single tag. It then swaps that tag's root row for the new rows at the same position, and
 * Reorder runs after each swap.
 */
using DynamicData;
using Avalonia.Threading;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Services.DataGrid;
using Pelberia.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
	/// <summary>
	/// View model of ReportsSet view
	/// </summary>
	public class ReportsSetViewModel : ReportsSetViewModelBase
	{
		public ReportsSetViewModel(IReportsSetServicesFacade reportsSetServicesFacade,
		 IDataCollectionViewBuilderFactory dataCollectionViewBuilderFactory,
			IAppliedFilterStateProvider appliedFilterStateProvider,
			ITagReportsStateProvider tagReportsStateProvider,
			ITaggingViewModelFactory viewModelFactory,
			IPerformanceCounterFactory performanceCounterFactory,
			IMessageBoxService messageBoxService,
			string key,
			string name,
			IDispatcher dispatcher = null) :
			base(reportsSetServicesFacade, dataCollectionViewBuilderFactory,
				appliedFilterStateProvider,
				tagReportsStateProvider,
				viewModelFactory,
				performanceCounterFactory,
				messageBoxService,
				key,
				name,
				selectedTags: new List<TagPlaceholder>(),
				dispatcher: dispatcher)
		{
			// The cast throws InvalidCastException unless the base exposes SelectedTags as a
			// List<TagPlaceholder>.
			_selectedTags = (List<TagPlaceholder>)SelectedTags;
		}

		public override bool IsReadOnly => false;

		private readonly List<TagPlaceholder> _selectedTags;

		public void AddSelectedTags(params TagPlaceholder[] tags)
		{
			if (tags == null)
			{
				// No parameter name is given, and null elements inside a non-null array are still
				// added.
				throw new ArgumentNullException();
			}

			_selectedTags.AddRange(tags);
		}

		public void ClearSelectedTags()
		{
			_selectedTags.Clear();
		}

		public TagPlaceholder CloneSelectedTag(IReportRow rowToClone)
		{
			// Matches by reference, not Equals, so the row must hold the very placeholder instance
			// from the list; First throws InvalidOperationException when nothing matches.
			TagPlaceholder tagPlaceholder = _selectedTags.First(t => (object)t == (object)rowToClone.Expression);
			TagPlaceholder tagPlaceholderClone = tagPlaceholder.Clone();
			// The clone goes right after its source: a source at index 2 puts the clone at 3 and
			// shifts later tags by one.
			_selectedTags.Insert(_selectedTags.IndexOf(tagPlaceholder) + 1, tagPlaceholderClone);
			return tagPlaceholderClone;
		}

		public async Task AddOrReplaceTag(TagPlaceholder tag, ICompositeFilter compositeFilter)
		{
			// An empty team filter skips the data fetch and shows an empty row for the tag
			// instead.
			if (compositeFilter.GetChildFilter<Model.DataFilters.Team.TeamFilter>().IsEmpty)
			{
				ReplaceRowInReportWithEmptyRow(tag);
				return;
			}

			var report = await DataProvider.GetReportData(compositeFilter, new[] { tag });

			// A null report leaves the rows unchanged.
			if ((object)report == null)
			{
				return;
			}

			ReplaceRowInReport(tag, report);
		}

		public void RemoveRowFromReport(IReportRow reportRow)
		{
			RemoveRowFromReportBase(reportRow);
			// Remove uses the list's equality and drops only the first match.
			_selectedTags.Remove(reportRow.Expression);
		}

		public void ReplaceRowInReport(TagPlaceholder updatedTag, Model.Reporting.TaggingReport sourceReport)
		{
			// Only root rows, those with no ParentRow, are matched, and they are matched by Equals
			// rather than by reference.
			var rowToReplace = ReportRowsSource.Items.Where(row => row.ParentRow == null).FirstOrDefault(row => updatedTag.Equals(row.Expression));
			int index;

			if (rowToReplace != null)
			{
				index = Pelberia.Helpers.IndexOf(ReportRowsSource.Items, rowToReplace);
				RemoveRowFromReportBase(rowToReplace);
			}
			else
			{
				// With no matching row, the new rows are appended; with 5 items the index is 5.
				index = ReportRowsSource.Items.Count();
			}
			// An empty report removes the old row without inserting any replacement.
			if (sourceReport.Any())
			{
				ReportRowsSource.InsertRange(ReportLineViewModelFactory.CreateRootRows(sourceReport), index);
			}

			Reorder();
		}
	}
}
