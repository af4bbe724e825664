/*
 * Drives the home screen, which lists the user's upload and download jobs, keeps their progress
 * current and offers commands for uploads, downloads, account and settings. The constructor
 * subscribes to upload, download, time zone and token events, hands each one to the Avalonia UI
 * thread, and routes list reloads through RunSingle so that overlapping reloads of the same list
 * collapse into one follow-up run. Initialize must run before the lists are used, because it
 * creates the collections that the progress handlers and MoveItem work on. Which lists and buttons
 * appear is computed on each read from the current credential and selected sport, so code that
 * changes either raises the property change notifications itself.
 */
using Avalonia.Threading;
using ReactiveUI;
using Pelberia.Common.Security;
using Pelberia.Common.Services;
using Pelberia.Logger;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using static System.CommonContract;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    /// <summary>
    /// Routable ReactiveUI view model whose activation re-evaluates sport switching and refreshes
    /// the credential-based visibility flags.
    /// </summary>
    public sealed class HomeScreenViewModel : ReactiveObject, IRoutableViewModel, IActivatableViewModel
    {
        private readonly INavigationService _navigation;
        private readonly INotificationService _notifications;
        private readonly IUserService _userService;
        private readonly IUserPreferencesService _userPrefs;
        private readonly IDataService _dataService;
        private readonly IUploadService _uploadService;
        private readonly IDownloadService _downloadService;
        private readonly IClipboardService _clipboard;
        private readonly IConfigurationService _configurationService;
        private readonly IDownloadLocationService _downloadLocationService;
        private readonly IFileService _fileService;
        private readonly IFileSystemService _fileSystemService;
        private readonly IAppWindowManager _windowManager;
        private readonly IAuthenticationService _authenticationService;
        private readonly ITimeZoneService _timeZoneService;

        /// <summary>
        /// Backing fields for the bound lists and their selections; all are replaced, not mutated,
        /// when selection or content changes wholesale.
        /// </summary>
        private ObservableCollection<UploadItem> _UploadItems;
        private List<UploadItem> _SelectedUploadItems;

        private ObservableCollection<DownloadItemModel> _DownloadItems;
        private List<DownloadItemModel> _SelectedDownloadItems;

        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        /// <summary>
        /// Time of the last applied download progress refresh; MinValue lets the first refresh
        /// through the half-second throttle.
        /// </summary>
        DateTime lastDownloadUpdate = DateTime.MinValue;

        public HomeScreenViewModel(IScreen screen,
            INavigationService navigation,
            INotificationService notifications,
            IConfigurationService configurationService,
            IUserService userService,
            IUserPreferencesService userPrefs,
            IDataService dataService,
            IUploadService uploadService,
            IDownloadService downloadService,
            IDownloadLocationService downloadLocationService,
            IFileService fileService,
            IFileSystemService fileSystemService,
            IClipboardService clipboard,
            IAppWindowManager windowManager,
            IAuthenticationService authenticationService,
            ITimeZoneService timeZoneService)
        {
            // Each check receives the already evaluated null test, so a null service stops
            // construction before any event is subscribed.
            RequiresArgumentNotNull(screen != null, nameof(screen));
            RequiresArgumentNotNull(navigation != null, nameof(navigation));
            RequiresArgumentNotNull(notifications != null, nameof(notifications));
            RequiresArgumentNotNull(userService != null, nameof(userService));
            RequiresArgumentNotNull(userPrefs != null, nameof(userPrefs));
            RequiresArgumentNotNull(windowManager != null, nameof(windowManager));
            RequiresArgumentNotNull(uploadService != null, nameof(uploadService));
            RequiresArgumentNotNull(downloadService != null, nameof(downloadService));
            RequiresArgumentNotNull(clipboard != null, nameof(clipboard));
            RequiresArgumentNotNull(configurationService != null, nameof(configurationService));
            RequiresArgumentNotNull(downloadLocationService != null, nameof(downloadLocationService));
            RequiresArgumentNotNull(fileSystemService != null, nameof(fileSystemService));
            RequiresArgumentNotNull(authenticationService != null, nameof(authenticationService));
            RequiresArgumentNotNull(timeZoneService != null, nameof(timeZoneService));

            _navigation = navigation;
            _notifications = notifications;
            _userService = userService;
            _userPrefs = userPrefs;
            _dataService = dataService;
            _uploadService = uploadService;
            _downloadService = downloadService;
            _clipboard = clipboard;
            _configurationService = configurationService;
            _downloadLocationService = downloadLocationService;
            _fileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
            _fileSystemService = fileSystemService;
            _windowManager = windowManager;
            _authenticationService = authenticationService;
            _timeZoneService = timeZoneService;

            // Each delegate is created once and reused by every handler because RunSingle keys its
            // in-progress and requested flags on the delegate instance; a fresh lambda per event
            // would never match an earlier run.
            Func<Task> loadUploadsTask = () => LoadUploads(false);
            Func<Task> loadDownloadsTask = () => LoadDownloads();

            // Upload list changes trigger a full reload on the UI thread, where the bound
            // collections are replaced.
            _uploadService.UploadsChanged += (s, e) =>
                Dispatcher.UIThread.InvokeAsync(() => RunSingle(loadUploadsTask), DispatcherPriority.Input);

            // Per-job progress only updates the matching row in place, with no reload.
            _uploadService.UploadProgressChanged += (s, e) =>
                Dispatcher.UIThread.InvokeAsync(() => UpdateUploadProgress(e), DispatcherPriority.Input);

            _uploadService.RipProgressChanged += (s, e) =>
                Dispatcher.UIThread.InvokeAsync(() => UpdateRipProgress(e), DispatcherPriority.Input);

            // Download changes reload the list through the same single-run guard as uploads.
            _downloadService.DownloadChanged += (s, e) =>
                Dispatcher.UIThread.InvokeAsync(() => RunSingle(loadDownloadsTask), DispatcherPriority.Input);

            // The event arguments are dropped; UpdateDownloadProgress asks the service for current
            // progress and throttles itself.
            _downloadService.ProgressChanged += (s, e) =>
                Dispatcher.UIThread.InvokeAsync(() => UpdateDownloadProgress(), DispatcherPriority.Input);

            _downloadService.DownloadError += (s, e) =>
                Dispatcher.UIThread.InvokeAsync(() => HandleDownloadError(e), DispatcherPriority.Input);

            // A display time zone change reloads uploads here and downloads in the next handler,
            // each through its own guard key.
            _timeZoneService.DisplayTimeZoneChanged += (s, e) =>
                Dispatcher.UIThread.InvokeAsync(() => RunSingle(loadUploadsTask), DispatcherPriority.Input);

            _timeZoneService.DisplayTimeZoneChanged += (s, e) =>
                Dispatcher.UIThread.InvokeAsync(() => RunSingle(loadDownloadsTask), DispatcherPriority.Input);

            HostScreen = screen;

            NewUploadCommand = ReactiveCommand.Create(() => navigation.NavigateTo<UploadChooseTypeViewModel>());

            // Removal is only enabled while at least one upload row is selected; null or an empty
            // list disables it.
            var uploadIsSelected = this.WhenAnyValue(x => x.SelectedUploadItems, items => items != null && items.Count > 0);
            RemoveUploadCommand = ReactiveCommand.Create<IList>(RemoveUploads, uploadIsSelected);

            NonGameUploadsCommand = ReactiveCommand.Create(() => navigation.NavigateTo<NonGameUploadsViewModel>());
            SendFilmExchangeInviteCommand = ReactiveCommand.Create(() => navigation.NavigateTo<SendFilmExchangeInviteViewModel>());
            AttachFilmExchangeInviteCommand = ReactiveCommand.Create(windowManager.OpenAttachFilmExchangeInvite);

            CopyMessagesCommand = ReactiveCommand.Create(CopyMessages);

            // Both settings commands delegate to shared helpers that take the services they need
            // as arguments.
            ChangeRipDirectoryCommand = ReactiveCommand.CreateFromTask(() => Extensions.ChangeRipDirectory(_userPrefs, _uploadService, _windowManager, _notifications));
            ChangeTimeZoneCommand = ReactiveCommand.CreateFromTask(() => Extensions.ChangeTimeZone(_timeZoneService, _windowManager));

            SupportCommand = ReactiveCommand.Create(() => Helpers.OpenInBrowser(Resources.Hyperlinks.Support));
            AboutCommand = ReactiveCommand.CreateFromTask(windowManager.ShowAbout);
            LogoutCommand = ReactiveCommand.CreateFromTask(LogOut);
            
            NewDownloadCommand = ReactiveCommand.Create(() => navigation.NavigateTo<DownloadChooseTypeViewModel>());
            // The row is passed as the command parameter; OpenDownloadLocation ignores null or
            // unsaved rows.
            OpenDownloadLocationCommand = ReactiveCommand.Create<DownloadItemModel>(item => OpenDownloadLocation(item));

            var downloadIsSelected = this.WhenAnyValue(x => x.SelectedDownloadItems, items => items != null && items.Count > 0);
            RemoveDownloadCommand = ReactiveCommand.Create<IList>(RemoveDownloads, downloadIsSelected);

            Subject<Unit> canSwitchSportTrigger = new Subject<Unit>();
            // Can-execute is re-evaluated only when the subject fires, which happens on each
            // activation, so a user with one sport cannot open the sport dialog.
            ChangeSportCommand = ReactiveCommand.CreateFromTask(SwitchSport, canSwitchSportTrigger.Select(_ => _userService.Credential.Sports.Count > 1));

            // Token expiry is handled for the lifetime of this view model, independent of
            // activation.
            authenticationService.AccessTokenExpired += OnAccessTokenExpired;
            // On every activation the sport count is rechecked and the two flags that depend on
            // credential and sport are re-announced to the bindings.
            this.WhenActivated((System.Reactive.Disposables.CompositeDisposable _) =>
            {
                canSwitchSportTrigger.OnNext(Unit.Default);
                this.RaisePropertyChanged(nameof(ShowDownloads));
                this.RaisePropertyChanged(nameof(ShowNonGameUploads));
            });
        }

        /// <summary>
        /// Resets both selections, installs empty collections, then starts the initial upload load
        /// without awaiting it, so this method returns before any data arrives and before the
        /// resumed download service reports back.
        /// </summary>
        public void Initialize()
        {
            SelectedUploadItems = null;
            SelectedDownloadItems = null;

            UploadItems = new ObservableCollection<UploadItem>();
            DownloadItems = new ObservableCollection<DownloadItemModel>();

            // The initial flag makes LoadUploads clean up and continue unfinished jobs, which only
            // happens here.
            LoadUploads(true);

            _downloadService.Resume();
        }

        /// <summary>
        /// Moves a download row before or after the target, selects just the moved row and sends
        /// the full new job ID order to the download service so queue order matches the list.
        /// </summary>
        public void MoveItem(DownloadItemModel item, DownloadItemModel target, bool before)
        {
            DownloadItems.MoveItem(item, target, before);
            SelectedDownloadItems = new[] { item }.ToList();
            _downloadService.Reorder(DownloadItems.Select(i => i.DownloadJobID));
        }

        /// <summary>
        /// Looks up the row by job ID and ignores events for jobs no longer listed. Speed 12.3456
        /// becomes "12.35"; a percent of 45.678 becomes "45.68%", replaced by the complete status
        /// once the service marks the job done.
        /// </summary>
        private void UpdateUploadProgress(UploadProgressArgs e)
        {
            var item = UploadItems.FirstOrDefault(i => i.UploadJobID == e.UploadJobID);
            if (item != null)
            {
                item.ULSpeed = Math.Round(e.Mbps, 2).ToString();
                if (e.Complete)
                    item.ULProgress = Resources.Master.Status_Complete;
                else
                    item.ULProgress = (Math.Round(e.Percent, 2)).ToString() + "%";
            }
        }

        /// <summary>
        /// A finished rip sets the rip column to complete and the upload column to initializing,
        /// the same state LoadUploads assigns to a job whose rip is done but whose upload is not.
        /// </summary>
        private void UpdateRipProgress(RipProgressArgs e)
        {
            var item = UploadItems.FirstOrDefault(i => i.UploadJobID == e.UploadJobID);
            if (item != null)
            {
                if (e.Complete)
                {
                    item.RipProgress = Resources.Master.Status_Complete;
                    item.ULProgress = Resources.Master.Status_Initializing;
                }
                else
                    item.RipProgress = (Math.Round(e.Percent, 2)).ToString() + "%";
            }
        }

        /// <summary>
        /// Throttles refreshes to one per half second unless forced. With refreshes at 0 s, 0.2 s
        /// and 0.6 s, the 0.2 s call returns early since 0 is later than 0.2 minus 0.5, and the 0.6
        /// s call passes since 0 is not later than 0.1. Skipped calls are not replayed.
        /// </summary>
        private void UpdateDownloadProgress(bool force = false)
        {
            if (!force)
            {
                if (this.lastDownloadUpdate > DateTime.UtcNow.AddSeconds(-0.5))
                    return;
            }
            // The timestamp is set before fetching so a forced refresh also restarts the
            // half-second window.
            this.lastDownloadUpdate = DateTime.UtcNow;

            DownloadItems.UpdateProgress(_downloadService.GetProgress());
        }

        /// <summary>
        /// Non-fatal errors are dropped. For fatal ones the raw exception message is shown unless
        /// AppVersion equals "Production", in which case a generic error text replaces it.
        /// </summary>
        private async Task HandleDownloadError(DownloadError ex)
        {
            if (ex.Fatal)
            {
                string msg = ex.Error.Message;
                if (_configurationService.AppVersion == "Production")
                    msg = Resources.Master.Error_GenericError;

                await _notifications.ShowCustomMessage(msg, Resources.Master.Error, MessageButtons.OK, MessageIcon.Error);
            }
        }

        public ICommand NewUploadCommand { get; }
        public ICommand RemoveUploadCommand { get; }
        public ICommand NonGameUploadsCommand { get; }
        public ICommand SendFilmExchangeInviteCommand { get; }
        public ICommand AttachFilmExchangeInviteCommand { get; }
        public ICommand CopyMessagesCommand { get; }
        public ICommand ChangeRipDirectoryCommand { get; }
        public ICommand ChangeTimeZoneCommand { get; }
        public ICommand OpenDownloadLocationCommand { get; }
        public ICommand SupportCommand { get; }
        public ICommand AboutCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand NewDownloadCommand { get; }
        public ICommand RemoveDownloadCommand { get; }
        public ICommand FinishDownloadOrderCommand { get; }
        public ICommand ChangeSportCommand { get; }

        public ObservableCollection<UploadItem> UploadItems
        {
            get => _UploadItems;
            set => this.RaiseAndSetIfChanged(ref _UploadItems, value);
        }

        public List<UploadItem> SelectedUploadItems
        {
            get => _SelectedUploadItems;
            set => this.RaiseAndSetIfChanged(ref _SelectedUploadItems, value);
        }

        public ObservableCollection<DownloadItemModel> DownloadItems
        {
            get => _DownloadItems;
            set => this.RaiseAndSetIfChanged(ref _DownloadItems, value);
        }

        public List<DownloadItemModel> SelectedDownloadItems
        {
            get => _SelectedDownloadItems;
            set => this.RaiseAndSetIfChanged(ref _SelectedDownloadItems, value);
        }

        /// <summary>
        /// Visibility flags below read the current credential on every get and raise no
        /// notifications by themselves.
        /// </summary>
        public bool ShowFilmExchange
        {
            get => _userService.Credential.FilmExchangePermission;
        }

        public bool ShowAttachFilmExchange
        {
            // A null or empty invite ID array hides the attach option.
            get => _userService.Credential.FilmExchangeInviteIDs != null && _userService.Credential.FilmExchangeInviteIDs.Length > 0;
        }

        /// <summary>
        /// Requires upload rights for the current sport, is always false for Golf and MBK, and
        /// otherwise follows the credential's non-game upload flag.
        /// </summary>
        public bool ShowNonGameUploads
        {
            get
            {
                if (!ShowUploads)
                    return false;

                var sport = _userPrefs.Sport;
                if (sport == Sport.Golf || sport == Sport.MBK)
                    return false;

                return _userService.Credential.NonGameUploads;
            }
        }

        public bool ShowDownloads
        {
            get => _userService.Credential.CanDownload(_userPrefs.Sport);
        }

        public bool ShowUploads
        {
            get => _userService.Credential.CanUpload(_userPrefs.Sport);
        }

        /// <summary>
        /// Route segment ReactiveUI uses for this screen in the navigation stack.
        /// </summary>
        public string UrlPathSegment => "HomeScreen";
        public IScreen HostScreen { get; }

        /// <summary>
        /// Per-delegate flags: requested records that a run was asked for while one was active;
        /// in-progress is true while the delegate is running and reset to false afterwards.
        /// </summary>
        private readonly ConcurrentDictionary<Func<Task>, bool> _requestedDictionary = new ConcurrentDictionary<Func<Task>, bool>();
        private readonly ConcurrentDictionary<Func<Task>, bool> _inProgressDictionary = new ConcurrentDictionary<Func<Task>, bool>();
        /// <summary>
        /// Runs the function unless it is already running, in which case it only marks a rerun.
        /// Three reload events during one load produce a single extra load afterwards, because the
        /// requested flag is a bool, not a count.
        /// </summary>
        private async Task RunSingle(Func<Task> function)
        {
            // TryAdd succeeds on the first run ever; afterwards TryUpdate from false to true
            // succeeds only when no run is active.
            if (!_inProgressDictionary.TryAdd(function, true))
            {
                if (!_inProgressDictionary.TryUpdate(function, true, false))
                {
                    // Already in progress so request another run afterwards
                    _requestedDictionary[function] = true;
                    return;
                }
            }

            try
            {
                await function();
            }
            finally
            {
                // The flag is cleared in finally so a failing function still lets later requests
                // run.
                _inProgressDictionary.TryUpdate(function, false, true);
            }

            // The requested flag is cleared before the rerun starts, so requests arriving during
            // the rerun schedule yet another run.
            if (_requestedDictionary.TryGetValue(function, out var requested) && requested)
            {
                _requestedDictionary[function] = false;
                RunSingle(function);
            }
        }

        /// <summary>
        /// Clears the list when the user may not upload for the current sport or is signed out,
        /// otherwise rebuilds it from the data service. A null result keeps the current list
        /// untouched.
        /// </summary>
        private async Task LoadUploads(bool initial)
        {
            if (!ShowUploads || !_authenticationService.IsAuthenticated)
            {
                UploadItems?.Clear();
                SelectedUploadItems = null;
                return;
            }

            var getUploads = await _dataService.GetUploadJobs();
            if (getUploads == null)
                return;

            // Source files missing on disk, keyed by their file job, collected only on the initial
            // load and handed to the upload service to watch.
            var missingOriginalFilePathByFileJob = new Dictionary<UploadFileJob, string>();

            Dictionary<int, UploadFileDTO[]> fileByUploadJob;
            // On the initial load every unfinished job is passed to cleanup, then its file records
            // are fetched and grouped by job ID for ContinueUpload; later loads use an empty map
            // and resume nothing.
            if (initial)
            {
                List<int> canceledUploadJobIds = getUploads.Where(item => !item.IsULComplete)
                    .Select(item => item.UploadJobID)
                    .ToList();

                _uploadService.CleanUpUploads(canceledUploadJobIds);

                var uploadJobIds = getUploads.Where(j => !j.IsULComplete).Select(j => j.UploadJobID).ToArray();
                var files = await _dataService.GetUploadFiles(uploadJobIds);
                fileByUploadJob = files.GroupBy(f => f.UploadJobID)
                    .ToDictionary(g => g.Key, g => g.ToArray());
            }
            else
            {
                fileByUploadJob = new Dictionary<int, UploadFileDTO[]>();
            }

            // Finished jobs show complete in both columns. Jobs that need no rip, or whose rip is
            // done, show complete or "-" for rip and initializing for upload. Jobs still ripping
            // keep the progress values they arrived with.
            foreach (var item in getUploads)
            {
                if (item.IsULComplete)
                {
                    item.RipProgress = Resources.Master.Status_Complete;
                    item.ULProgress = Resources.Master.Status_Complete;
                }
                else if (!item.RipFiles || _uploadService.IsRipComplete(item.UploadJobID))
                {
                    item.RipProgress = item.RipFiles ? Resources.Master.Status_Complete : "-";
                    item.ULProgress = Resources.Master.Status_Initializing;
                    if (initial)
                    {
                        // A job without fetched file records passes a null array to
                        // ContinueUpload.
                        fileByUploadJob.TryGetValue(item.UploadJobID, out var files);
                        var uploadJob = _uploadService.ContinueUpload(item, files);

                        if (uploadJob != null)
                        {
                            // Any file job whose source file no longer exists is listed both for
                            // watching and on the row, so the view can flag it.
                            var fileJobs = uploadJob.FileJobs.Where(f => !f.SourceFile.Exists);
                            foreach (var fileJob in fileJobs)
                            {
                                string filePath = fileJob.SourceFile.FullName;
                                missingOriginalFilePathByFileJob.Add(fileJob, filePath);
                                item.NotAvailableFilePaths.Add(filePath);
                            }
                        }
                    }
                }
            }

            // Watching runs on a background task and is not awaited. Each path that becomes
            // available is removed from the rows on the UI thread, via Helpers.DoNow over the
            // UploadItems collection current at that moment, which may be a later one.
            Task.Run(() => _uploadService.ListenForOriginalFiles(missingOriginalFilePathByFileJob, originalFilePathThatBecameAvailable =>
            {
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    Helpers.DoNow(UploadItems, uploadItem =>
                    {
                        uploadItem.NotAvailableFilePaths.Remove(originalFilePathThatBecameAvailable);
                    });
                }, DispatcherPriority.Input);
            }));

            // The whole collection is replaced, raising one property change instead of one per
            // row.
            UploadItems = new ObservableCollection<UploadItem>(getUploads);
        }

        /// <summary>
        /// Same gating as uploads; a null response leaves the list as is. The new list is ordered
        /// against the current rows through OrderFrom, then progress is forced in so fresh rows are
        /// filled even inside the throttle window.
        /// </summary>
        private async Task LoadDownloads()
        {
            if (!ShowDownloads || !_authenticationService.IsAuthenticated)
            {
                DownloadItems?.Clear();
                SelectedDownloadItems = null;
                return;
            }

            var getDownloads = await _dataService.GetDownloadItems();

            if (getDownloads != null)
            {
                DownloadItems = getDownloads.OrderFrom(DownloadItems);
                UpdateDownloadProgress(true);
            }
        }

        /// <summary>
        /// Async void because ReactiveCommand.Create takes a plain action. Only UploadItem entries
        /// in the selection count; nothing happens if none remain. A null dialog result counts as
        /// no. All confirmed cancellations run together and the list is reloaded once after they
        /// all finish.
        /// </summary>
        private async void RemoveUploads(IList selectedItems)
        {
            if (selectedItems == null)
                return;

            var items = selectedItems.OfType<UploadItem>().ToList();
            if (items.Count == 0)
                return;

            var result = await _notifications.ShowCustomMessage(Resources.Master.Message_CancelUploadWarning,
                Resources.Master.Message_CancelUploadWarning_Caption, MessageButtons.YesNo, MessageIcon.Warning);

            if (result == true)
            {
                await Task.WhenAll(items.Select(item => _uploadService.CancelUpload(item.UploadJobID)));
                LoadUploads(false);
            }
        }

        /// <summary>
        /// Same filtering and confirmation as removing uploads, but the selected download jobs are
        /// cancelled in a single call and no reload is started here.
        /// </summary>
        private async void RemoveDownloads(IList selectedItems)
        {
            if (selectedItems == null)
                return;

            var items = selectedItems.OfType<DownloadItemModel>().ToList();
            if (items.Count == 0)
                return;

            var result = await _notifications.ShowCustomMessage(Resources.Master.Message_CancelDownloadWarning,
                Resources.Master.Message_CancelDownloadWarning_Caption, MessageButtons.YesNo, MessageIcon.Warning);

            if (result == true)
            {
                _downloadService.Cancel(items.Select(x => x.DownloadJobID));
            }
        }

        /// <summary>
        /// Copies the text of the configuration service's log to the clipboard.
        /// </summary>
        private void CopyMessages()
        {
            _clipboard.CopyToClipboard(_configurationService.Log.ToString());
        }

        /// <summary>
        /// Null rows or rows with a non-positive job ID are ignored; otherwise the folder stored
        /// for that job is opened.
        /// </summary>
        private void OpenDownloadLocation(DownloadItemModel item)
        {
            if (item == null || item.DownloadJobID <= 0)
                return;

            _fileSystemService.OpenFolder(_downloadLocationService.GetLocation(item.DownloadJobID));
        }

        /// <summary>
        /// Asks for confirmation, pauses both transfer services, then signs out. A failed logout is
        /// only logged, and navigation to the login screen happens either way.
        /// </summary>
        private async Task LogOut()
        {
            var confirmed = await _notifications.ShowMessage(Resources.Master.ConfirmLogout, Resources.Master.Logout, MessageButtons.YesNo, MessageIcon.Warning);
            if (confirmed != true)
                return;

            try
            {
                _downloadService.Pause();
                _uploadService.Pause();
                await _userService.Logout(false);
            }
            catch (Exception ex)
            {
                SynergyLogger.Error(LogArea.Program, "Logout failed.", ex);
            }

            _navigation.NavigateTo<LoginViewModel>();
        }

        /// <summary>
        /// Subscribed in the constructor. Transfers are paused before the warning is shown so
        /// nothing keeps running while the dialog waits, then the login screen is shown and the
        /// main window brought forward.
        /// </summary>
        private async void OnAccessTokenExpired(object sender, EventArgs e)
        {
            _downloadService.Pause();
            _uploadService.Pause();
            await _notifications.ShowMessage(Resources.Login.AccessTokenExpired, Resources.Master.Warning, MessageButtons.OK, MessageIcon.Warning);
            await _navigation.NavigateTo<LoginViewModel>();
            _windowManager.ActivateMainWindow(true);
        }

        /// <summary>
        /// The dialog's result is stored as the new sport, then every sport-dependent flag is
        /// re-announced and both lists reload, clearing themselves if the new sport does not allow
        /// them.
        /// </summary>
        private async Task SwitchSport()
        {
            _userPrefs.Sport = await _windowManager.ShowSportSelectionDialog(_userService.Credential.Sports, _userPrefs.Sport);
            this.RaisePropertyChanged(nameof(ShowUploads));
            this.RaisePropertyChanged(nameof(ShowDownloads));
            this.RaisePropertyChanged(nameof(ShowNonGameUploads));
            // Not awaited, like the other direct reloads, so a failed load does not fail the
            // command.
            LoadUploads(false);
            LoadDownloads();
        }
    }
}
