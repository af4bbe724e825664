/*
 * Shared base for the practice session grids. It holds a derived list of session rows, tracks one
 * selected row, and exposes commands to sort the rows and to play a session's video. Sorting
 * updates SortField and SortOrder and then resets the derived list so it is rebuilt. Playback goes
 * through OnPlayVideo, which subclasses may override; the base version only passes the session
 * model to the state provider.
 */
using System;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Practice
{
	public abstract partial class GridViewModelBase : ViewModelBase
	{
		private SelectablePracticeSessionViewModel _selectedPracticeSession;

		protected readonly IPracticeGameStateProvider _stateProvider;

		public GridViewModelBase(IReactiveDerivedList<SelectablePracticeSessionViewModel> sessions, IPracticeGameStateProvider practiceGameStateProvider)
		{
			// Starts as PracticeType, descending; choosing PracticeType first therefore flips the order to
			// ascending.
			SortField = PracticeSessionSortField.PracticeType;
			SortOrder = SortOrder.Descending;
			_stateProvider = practiceGameStateProvider;
			Sessions = sessions;
			// The grid owns the derived list and disposes it along with itself.
			Sessions.DisposeWith(this);
			SortCommand = ReactiveCommand.Create(delegate(PracticeSessionSortField f)
			{
				OnSortSessions(f);
			});
			PlayVideoCommand = ReactiveCommand.CreateFromTask<SelectablePracticeSessionViewModel>(delegate(SelectablePracticeSessionViewModel vm)
			{
				return OnPlayVideo(vm);
			});
		}

		public IReactiveDerivedList<SelectablePracticeSessionViewModel> Sessions { get; }

		public IReactiveCommand SortCommand { get; }

		public IReactiveCommand PlayVideoCommand { get; }

		[Reactive]
		public partial PracticeSessionSortField SortField { get; set; }

		[Reactive]
		public partial SortOrder SortOrder { get; set; }

		public SelectablePracticeSessionViewModel SelectedPracticeSession
		{
			get
			{
				return _selectedPracticeSession;
			}
			set
			{
				// Assigning the row that is already selected returns early, so no flag changes and
				// no notification is raised.
				if (_selectedPracticeSession == value)
				{
					return;
				}
				// The old row is unflagged before the new one is flagged, so at most one row set
				// through this property has IsSelected true; setting null only clears the old row.
				SelectablePracticeSessionViewModel selectedPracticeSession = _selectedPracticeSession;
				_selectedPracticeSession = value;
				if (selectedPracticeSession != null)
				{
					selectedPracticeSession.IsSelected = false;
				}
				if (_selectedPracticeSession != null)
				{
					_selectedPracticeSession.IsSelected = true;
				}
				this.RaisePropertyChanged("SelectedPracticeSession");
			}
		}

		private void OnSortSessions(PracticeSessionSortField sortField)
		{
			// None is ignored and leaves both the field and the order unchanged.
			if (sortField == PracticeSessionSortField.None)
			{
				return;
			}
			// Choosing the current field flips the order. Choosing a different field keeps the
			// order as it was: Descending on the old field stays Descending on the new one.
			if (sortField == SortField)
			{
				switch (SortOrder)
				{
				case SortOrder.Ascending:
					SortOrder = SortOrder.Descending;
					break;
				case SortOrder.Descending:
					SortOrder = SortOrder.Ascending;
					break;
				}
			}
			SortField = sortField;
			// Reset makes the derived list re-evaluate so that the new field and order take
			// effect.
			Sessions.Reset();
		}

		protected internal virtual Task OnPlayVideo(SelectablePracticeSessionViewModel vm)
		{
			// Runs synchronously and returns a task that is already complete.
			_stateProvider.OpenAndPlayVideos.Send(vm.Model);
			return Task.CompletedTask;
		}
	}
}
