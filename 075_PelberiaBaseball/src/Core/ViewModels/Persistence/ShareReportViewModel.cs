/*
 * Backs a dialog where the user grants or revokes other users' access to saved reports and then
 * uploads the changes. When a model arrives, OnModelChanged wraps each saved report in a
 * ReportPermissionViewModel, restores the stored sort, selects the first report and keeps the
 * candidate-user list in step with the selection. The add and remove commands edit permissions
 * only inside those wrappers. ShareReportAsync copies the edited permissions of changed reports
 * into their models and uploads them, marking the wrappers as saved only if the upload succeeded.
 * CloseAsync asks before dropping unsaved edits while online, signals the close, and disposes the
 * wrappers.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Common.Services;
using IApplicationStateProvider = Pelberia.Baseball.App.IApplicationStateProvider;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Core.ViewModels.Persistence;

public partial class ShareReportViewModel : ViewModelBase<ShareReportModel>
{
	private readonly IDataService _dataProvider;
	private readonly INotificationService _notificationService;
	private readonly ISavedReportStateProvider _reportStateProvider;
	private readonly IMultiGameStateProvider _multiGameStateProvider;
	private readonly IMultiPracticeStateProvider _multiPracticeStateProvider;
	private readonly ISingleGameTelemetry _singleGameTelemetry;
	/// <summary>
	/// Set true after a successful share and reset on load and on close; it is the value sent with
	/// the close signal.
	/// </summary>
	private bool _hasChanged;
	/// <summary>
	/// Written by SavePermissionsOfSharedReportsAsync, which swallows its own exceptions, so
	/// ShareReportAsync reads this right after awaiting it.
	/// </summary>
	private bool _saveSucceeded;
	/// <summary>
	/// Kept as a hand-written backing field so the setter can tell the outgoing report that it was
	/// deselected.
	/// </summary>
	private ReportPermissionViewModel? _selectedReport;

	public ShareReportViewModel(
		INotificationService notificationService,
		ISavedReportStateProvider reportStateProvider,
		IDataService dataProvider,
		IMultiGameStateProvider multiGameStateProvider,
		IMultiPracticeStateProvider multiPracticeStateProvider,
		IApplicationStateProvider appState,
		ISingleGameTelemetry singleGameTelemetry)
	{
		// Modified-on descending is the default sort until a model supplies another.
		OrderByModifiedOn = SortOrder.Descending;
		ArgumentNullException.ThrowIfNull(notificationService);
		ArgumentNullException.ThrowIfNull(reportStateProvider);
		ArgumentNullException.ThrowIfNull(dataProvider);
		ArgumentNullException.ThrowIfNull(multiGameStateProvider);
		ArgumentNullException.ThrowIfNull(multiPracticeStateProvider);
		ArgumentNullException.ThrowIfNull(appState);
		ArgumentNullException.ThrowIfNull(singleGameTelemetry);
		_notificationService = notificationService;
		_reportStateProvider = reportStateProvider;
		_dataProvider = dataProvider;
		_multiGameStateProvider = multiGameStateProvider;
		_multiPracticeStateProvider = multiPracticeStateProvider;
		_singleGameTelemetry = singleGameTelemetry;
		// Adding a permission is enabled only while a user is picked.
		var isUserSelectedSubscription = this.WhenAnyValue(vm => vm.SelectedUser).Select(u => u != null);
		// Null selections are skipped, and the IsAnyItemSelectedObservable of each selected report
		// is flattened into the can-execute stream for removal.
		var isReportSelectedSubscription = this.WhenAnyValue(vm => vm.SelectedReport).Where(item => item != null).Select(i => i!.IsAnyItemSelectedObservable).SelectMany(c => c);
		ShareReportCommand = ReactiveCommandFactory.CreateAsyncTask(ShareReportAsync);
		AddUserEmailCommand = ReactiveCommandFactory.Create<AddRemoveUserToReportOptions>(isUserSelectedSubscription, AddUser);
		RemoveUserPermissionCommand = ReactiveCommandFactory.CreateAsyncTask<AddRemoveUserToReportOptions>(isReportSelectedSubscription, RemoveUserPermissionAsync);
		CloseCommand = ReactiveCommandFactory.CreateAsyncTask(CloseAsync);
		SortReportsCommand = ReactiveCommandFactory.Create<SavedReportsColumns>(param => SortReportsByColumn(param));
		// Mirrors the app's online flag on the UI thread, starting from the current value and
		// reacting only when it actually changes.
		appState.Changed
			.Select(x => x.New.Online)
			.StartWith(appState.Current.Online)
			.DistinctUntilChanged()
			.ObserveOnUI()
			.Subscribe(v => IsOnlineMode = v)
			.DisposeWith(this);
	}

	public ICommand ShareReportCommand { get; }
	public ICommand AddUserEmailCommand { get; }
	public ICommand RemoveUserPermissionCommand { get; }
	public ICommand CloseCommand { get; }
	public ICommand SortReportsCommand { get; }
	/// <summary>
	/// Computed on each read and not raised automatically, so every edit path raises
	/// PropertyChanged for it by hand.
	/// </summary>
	public bool IsChanged => SavedReports.Any(a => a.IsChanged);

	[Reactive]
	public partial IEnumerable<User> Users { get; private set; } = [];

	[Reactive]
	public partial SortOrder OrderByReportName { get; set; }

	[Reactive]
	public partial SortOrder OrderBySource { get; set; }

	[Reactive]
	public partial SortOrder OrderByModifiedOn { get; set; }

	[Reactive]
	public partial SortOrder OrderByUserName { get; set; }

	[Reactive]
	public partial User? SelectedUser { get; set; }

	[Reactive]
	public partial User? CurrentUser { get; private set; }

	[Reactive]
	public partial bool IsOnlineMode { get; private set; }

	[Reactive]
	public partial IEnumerable<ReportPermissionViewModel> SavedReports { get; set; } = default!;

	public ReportPermissionViewModel? SelectedReport
	{
		get => _selectedReport;
		set
		{
			// Assigning the same instance again does not deselect it, while assigning null does
			// deselect the previous report.
			if (_selectedReport != null && _selectedReport != value)
			{
				_selectedReport.OnDeselected();
			}

			this.RaiseAndSetIfChanged(ref _selectedReport, value);
		}
	}

	protected override void OnModelChanged()
	{
		base.OnModelChanged();
		if (Model == null)
		{
			return;
		}

		CurrentUser = Model.CurrentUser;
		// Disposes the wrappers from the previous model before replacing them.
		SavedReports?.DoNow(r => r.Dispose());
		// Each wrapper receives the owner's user info and the user info for every permission;
		// unknown ids become placeholder users (see GetUserInfo).
		SavedReports = Model.SavedReports.Select(s => new ReportPermissionViewModel(s, GetUserInfo(s.User.Id), s.Permissions.Select(p => GetUserInfo(p.UserId)))).ToList();
		// Only the stored column's direction is restored, None falls back to modified-on
		// descending, and any other value throws.
		switch (Model.OrderByColumn)
		{
			case SavedReportsColumns.None:
				OrderByModifiedOn = SortOrder.Descending;
				break;
			case SavedReportsColumns.ReportName:
				OrderByReportName = Model.SortOrder;
				break;
			case SavedReportsColumns.Source:
				OrderBySource = Model.SortOrder;
				break;
			case SavedReportsColumns.ModifiedOn:
				OrderByModifiedOn = Model.SortOrder;
				break;
			case SavedReportsColumns.UserName:
				OrderByUserName = Model.SortOrder;
				break;
			default:
				throw new NotSupportedException(nameof(Model.OrderByColumn));
		}

		// Passing false applies the restored direction as it is instead of flipping it as a header
		// click would; with None no branch matches, so the list keeps the model's order.
		SortReportsByColumn(Model.OrderByColumn, false);
		SelectedReport = SavedReports.FirstOrDefault();
		RefreshReportUsers();
		// WhenAnyValue emits the current value on subscribe, so the report selected just above is
		// refreshed and marked selected at once; the subscription is tied to the model's lifetime.
		this.WhenAnyValue(vm => vm.SelectedReport)
			.WhereNotNull()
			.Subscribe(vm =>
			{
				RefreshReportUsers();
				vm!.OnSelected();
				this.RaisePropertyChanged(nameof(IsChanged));
			})
			.DisposeWithModel(this);
		this.RaisePropertyChanged(nameof(IsChanged));
		// A fresh load counts as nothing saved yet.
		_hasChanged = false;
	}

	private User GetUserInfo(string userId)
	{
		// A user id with no match yields a placeholder User with empty entity ids that carries the
		// raw id string.
		return Model.Users.SingleOrDefault(u => u.Id == (EntityId)userId) ?? new User(EntityId.Empty, userId, EntityId.Empty);
	}

	private void AddUser(AddRemoveUserToReportOptions option)
	{
		switch (option)
		{
			case AddRemoveUserToReportOptions.SingleReport:
				// Adds the picked user either to the selected report or to every report.
				SelectedReport!.AddPermission(SelectedUser!);
				break;

			case AddRemoveUserToReportOptions.AllReports:
				SavedReports.DoNow(r => r.AddPermission(SelectedUser!));
				break;
		}

		// Clearing the pick and refreshing removes the newly added user from the candidate list.
		SelectedUser = null;
		RefreshReportUsers();

		this.RaisePropertyChanged(nameof(IsChanged));
	}

	private async Task RemoveUserPermissionAsync(AddRemoveUserToReportOptions option)
	{
		var confirmDelete = await _notificationService.ShowCustomMessage(Resources.Core.Master.RemovePermissionWarning, Resources.Core.Master.Confirmation,
			MessageButtons.YesNo, MessageIcon.Warning, [Master.MessageBoxYes, Master.MessageBoxNo]);
		// The prompt is shown first; nothing is removed if the answer is anything but Yes,
		// including null, or if the app is offline.
		if (confirmDelete != true || !IsOnlineMode)
		{
			return;
		}

		switch (option)
		{
			case AddRemoveUserToReportOptions.SingleReport:
				SelectedReport!.RemovePermissionForCurrentSelection();
				break;

			case AddRemoveUserToReportOptions.AllReports:
				// For all reports, the ids of the users selected in the current report are removed
				// from every report.
				var userIds = SelectedReport!.SelectedUsers.Select(u => u.Model.Id).ToArray();
				SavedReports.DoNow(r => r.RemovePermissionForUsers(userIds));
				break;
		}

		RefreshReportUsers();

		this.RaisePropertyChanged(nameof(IsChanged));
	}

	private async Task CloseAsync()
	{
		// With unsaved edits and no connection, the edits are dropped without asking.
		if (IsChanged)
		{
			if (IsOnlineMode)
			{
				var isYesButtonClicked = await _notificationService.ShowCustomMessage(Resources.Core.Master.NotSavedWarning, Resources.Core.Master.Warning,
					MessageButtons.YesNo, MessageIcon.Warning, [Master.MessageBoxYes, Master.MessageBoxNo]) == true;
				// Online mode is read again after the prompt, so if the app went offline while it
				// was open, the dialog closes even on No.
				if (IsOnlineMode && !isYesButtonClicked)
				{
					return;
				}
			}

			// Discarding edits makes the close signal false, even if an earlier share succeeded.
			_hasChanged = false;
		}

		// The signal is sent before the wrappers are torn down.
		_reportStateProvider.CloseShareReportPermissionView.Send(_hasChanged);

		SelectedReport = null;
		SavedReports?.DoNow(r => r.Dispose());
		// Left null until the next model arrives; OnModelChanged's null-conditional dispose
		// tolerates this.
		SavedReports = null!;
		_hasChanged = false;
	}

	private async Task ShareReportAsync()
	{
		// The busy indicator covers the whole save.
		using (MakeBusy(string.Format(Resources.Core.Master.SavingPermissionShareReport)))
		{
			var changedReports = SavedReports.Where(sr => sr.IsChanged).ToArray();
			// Permissions are copied into the Report models before the upload, so the models keep
			// them even if the upload fails.
			changedReports.DoNow(report => report.Model.Permissions = report.GetPermissions());
			await SavePermissionsOfSharedReportsAsync(changedReports.Select(r => r.Model).ToArray());
			// SavePermissionsOfSharedReportsAsync catches its own exceptions, so the outcome is
			// read from _saveSucceeded and edits stay pending when the upload failed.
			if (!_saveSucceeded)
			{
				// On failure the wrappers keep IsChanged, so the user can retry, and _hasChanged
				// stays as it was.
				return;
			}

			// Every wrapper records its current state, so IsChanged reads false afterwards.
			SavedReports.DoNow(sr => sr.SaveState());
			if (changedReports.Length != 0)
			{
				// Telemetry is sent only when something changed, for example 3 changed reports
				// gives "3 reports"; the upload itself runs even with an empty array.
				TrackShareReport(changedReports.Length);
			}
		}

		this.RaisePropertyChanged(nameof(IsChanged));
		_hasChanged = true;
	}

	private async Task SavePermissionsOfSharedReportsAsync(Report[] reports, CancellationToken cancellationToken = default)
	{
		// Reset first so a success from an earlier call cannot be read as this one's result.
		_saveSucceeded = false;
		try
		{
			await _dataProvider.Reports.UpdateReports(reports, cancellationToken);
			_saveSucceeded = true;
			// Writes one log entry per uploaded report, only after the update call returned.
			reports.DoNow(report => this.LogInformation(LogAreaBaseballClient.SavedReports, "StateReport: {@StateReport}, Report Name: {@Report}, ReportId: {@reportId}, GroupId: {@groupId}",
				"SavedReportPermission", report?.Name, report?.Id, report?.GroupId));
		}
		catch (UnauthorizedAccessException authException)
		{
			// Unauthorized access gets its own log message but the same user-facing handling as
			// any other failure.
			this.LogError("PelberiaData", authException, "Unauthorized access");
			ReportSaveFailure(reports);
		}
		catch (Exception e)
		{
			this.LogError("PelberiaData", e, "Save permissions of shared reports failed.");
			ReportSaveFailure(reports);
		}
	}

	/// <summary>
	/// Shows the error, then sends false to the loading state of the multi-practice provider, the
	/// multi-game provider, or both, depending on the reports' filter modes.
	/// </summary>
	private void ReportSaveFailure(Report[] reports)
	{
		_notificationService.ShowMessage(Resources.Core.MultiGame.SaveReportError);
		if (reports.Any(x => x.DataFilterMode == DataFilterMode.MultiPractice))
		{
			_multiPracticeStateProvider.LoadingAndSavingReport.Send(false, string.Empty);
		}

		if (reports.Any(x => x.DataFilterMode != DataFilterMode.MultiPractice))
		{
			_multiGameStateProvider.LoadingAndSavingReport.Send(false, string.Empty);
		}
	}

	// -------------------------------------------------------------------------
	// Private Methods
	// -------------------------------------------------------------------------

	private void RefreshReportUsers()
	{
		// Candidates exclude the current user and anyone already on the selected report, sorted by
		// first name and then last name; the query is left unmaterialized, so it is evaluated
		// whenever Users is enumerated.
		Users = Model.Users
			.Where(w => w.Id != Model.CurrentUser.Id.Id && (SelectedReport == null || !SelectedReport.UserPermissions.Select(s => s.Model.Id).Contains(w.Id)))
			.OrderBy(o => o.FirstName)
			.ThenBy(t => t.LastName);
	}

	/// <summary>
	/// A column with no direction starts at Descending and is then inverted when shouldInvertSort
	/// is true, so the first click gives Ascending and later clicks toggle it; the other columns
	/// reset to None. The selection is captured before SavedReports is reassigned and written back
	/// afterwards.
	/// </summary>
	private void SortReportsByColumn(SavedReportsColumns param, bool shouldInvertSort = true)
	{
		if (param == SavedReportsColumns.ReportName)
		{
			if (OrderByReportName == SortOrder.None)
			{
				OrderByReportName = SortOrder.Descending;
			}

			OrderByModifiedOn = OrderByUserName = OrderBySource = SortOrder.None;

			if (shouldInvertSort)
			{
				OrderByReportName = OrderByReportName.Invert();
			}

			var tempSelectedReport = SelectedReport;
			SavedReports = OrderByReportName == SortOrder.Ascending
				? SavedReports.OrderBy(o => o.Model.Name).ThenBy(t => t.Model.LastUpdateTime).ThenBy(t => t.Model.User.Name)
				: SavedReports.OrderByDescending(o => o.Model.Name).ThenByDescending(t => t.Model.LastUpdateTime).ThenByDescending(t => t.Model.User.Name);
			SelectedReport = tempSelectedReport;
		}

		if (param == SavedReportsColumns.Source)
		{
			if (OrderBySource == SortOrder.None)
			{
				OrderBySource = SortOrder.Descending;
			}

			OrderByModifiedOn = OrderByUserName = OrderByReportName = SortOrder.None;
			if (shouldInvertSort)
			{
				OrderBySource = OrderBySource.Invert();
			}

			var tempSelectedReport = SelectedReport;
			// Source sorts by filter mode, then by name, last update time and owner name.
			SavedReports = OrderBySource == SortOrder.Ascending
				? SavedReports.OrderBy(o => o.Model.DataFilterMode).ThenBy(t => t.Model.Name).ThenBy(t => t.Model.LastUpdateTime).ThenBy(t => t.Model.User.Name)
				: SavedReports.OrderByDescending(o => o.Model.DataFilterMode).ThenByDescending(t => t.Model.Name).ThenByDescending(t => t.Model.LastUpdateTime).ThenByDescending(t => t.Model.User.Name);
			SelectedReport = tempSelectedReport;
		}

		if (param == SavedReportsColumns.UserName)
		{
			if (OrderByUserName == SortOrder.None)
			{
				OrderByUserName = SortOrder.Descending;
			}

			OrderByReportName = OrderByModifiedOn = OrderBySource = SortOrder.None;
			if (shouldInvertSort)
			{
				OrderByUserName = OrderByUserName.Invert();
			}

			var tempSelectedReport = SelectedReport;
			// User name is the only key for this column.
			SavedReports = OrderByUserName == SortOrder.Ascending ? SavedReports.OrderBy(o => o.Model.User.Name) : SavedReports.OrderByDescending(o => o.Model.User.Name);
			SelectedReport = tempSelectedReport;
		}

		if (param == SavedReportsColumns.ModifiedOn)
		{
			if (OrderByModifiedOn == SortOrder.None)
			{
				OrderByModifiedOn = SortOrder.Descending;
			}

			OrderByReportName = OrderByUserName = OrderBySource = SortOrder.None;
			if (shouldInvertSort)
			{
				OrderByModifiedOn = OrderByModifiedOn.Invert();
			}

			var tempSelectedReport = SelectedReport;
			// Sorts by last update time, with owner name breaking ties.
			SavedReports =
				OrderByModifiedOn == SortOrder.Ascending
					? SavedReports.OrderBy(o => o.Model.LastUpdateTime).ThenBy(t => t.Model.User.Name)
					: SavedReports.OrderByDescending(o => o.Model.LastUpdateTime).ThenByDescending(t => t.Model.User.Name);
			SelectedReport = tempSelectedReport;
		}
	}

	private void TrackShareReport(int reportCount)
	{
		// Records the share as a user action, with the count of changed reports as its context.
		_singleGameTelemetry.TrackUserAction(new UserActionTelemetryContext
		{
			ActivityName = "shareReport",
			Description = "User shared saved report",
			ActionContext = $"{reportCount} reports",
			ViewArea = "SavedReports"
		});
	}
}
