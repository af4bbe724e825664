/*
 * Lets the user assign camera angles and raw video files to a game before a multi-angle upload,
 * one row per angle slot, and then queue the upload. Setting Parameter runs Initialize, which gets
 * the sport's ICameraAngleService, loads the game's stored files and builds one
 * UploadGameAngleFilesViewModel per slot. Each row reads the parent's services and other rows. Any
 * change to the slot collection, a row's selected angle or a row's files calls
 * OnAnglesCollectionChanged, which recomputes CanContinue, ValidationStatus and every row's
 * allowed angles and error texts. StartUpload runs Validate and then hands only files not yet
 * uploaded to the upload service.
 */
using ReactiveUI;
using Serilog;
using Splat;
using Pelberia.Common;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Model.Services;
using Pelberia.VideoExpress.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Unit = System.Reactive.Unit;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    public sealed class UploadGameAnglesViewModel : UploadDetailsGameViewModelBase, IRoutableViewModelWithParameter<MultiAngleUploadConfiguration>
    {
        /// <summary>
        /// One angle slot in the list. Rows built from stored files (IsNew false) keep the
        /// allowed-angle list they first got, while new rows recompute it as other rows change.
        /// </summary>
        public sealed class UploadGameAngleFilesViewModel : ReactiveUI.ReactiveObject
        {
            private NamedModel<int> _SelectedAngle;
            private NamedModel<bool> _selectedVideoSource;

            public IEnumerable<NamedModel<bool>> VideoSources { get; } = new[]
            {
                new NamedModel<bool>(false, Resources.Master.NonTV),
                new NamedModel<bool>(true, Resources.Master.TV)
            };

            /// <summary>
            /// With files null the row is new and starts with no files and the first video source
            /// (false). Otherwise it wraps the stored files and picks the TV source only when there
            /// is at least one file and every file is a TV source, so an empty list or any non-TV
            /// file gives the non-TV source.
            /// </summary>
            internal UploadGameAngleFilesViewModel(UploadGameAnglesViewModel parent, int? angleId = null, IEnumerable<GameRawVideoFileModel> files = null)
            {
                Parent = parent;

                if (files == null)
                {
                    IsNew = true;
                    _selectedVideoSource = VideoSources.First();
                    Files = new ObservableCollection<GameRawVideoFileModel>();
                }
                else
                {
                    if (files.Any() && files.All(f => f.TVSource))
                    {
                        _selectedVideoSource = VideoSources.First(s => s.Model);
                    }
                    else
                    {
                        _selectedVideoSource = VideoSources.First(s => !s.Model);
                    }

                    Files = new ObservableCollection<GameRawVideoFileModel>(files);
                }

                AddFileCommand = ReactiveUI.ReactiveCommand.CreateFromTask(() => AddFile());
                RemoveFileCommand = ReactiveUI.ReactiveCommand.Create<GameRawVideoFileModel, Unit>(f =>
                {
                    RemoveFile(f);
                    return Unit.Default;
                });

                // The predicate is checked on each TotalCameraAngles notification, so once this
                // row has been removed from Parent.Angles the next notification ends the
                // subscription without calling OnTotalCameraAnglesChanged.
                parent.ObservableForProperty(
                    vm => vm.TotalCameraAngles).TakeWhile(_ => Parent.Angles.Contains(this)).Subscribe(_ => OnTotalCameraAnglesChanged());

                // The row is built before it is added to Parent.Angles, so Order is its 1-based
                // position at the end; with two rows already present, Order is 3.
                Order = Parent.Angles.Count + 1;
                UpdateAllowedAngles();

                if (angleId != null)
                {
                    // When the stored angle is among the angles allowed for this Order, the
                    // matching entry is selected as is.
                    SelectedAngle = AllowedAngles.FirstOrDefault(a => a.Model == angleId);

                    if (SelectedAngle == null)
                    {
                        // If it isn't allowed, make it the only allowed angle.
                        AllowedAngles = new[] { CreateAllowedAngle(angleId.Value) };
                        SelectedAngle = AllowedAngles.First();
                    }
                }
                else
                {
                    SelectDefaultAngle();
                }

                // Subscribed only after the initial selection, so it reacts only to later user
                // changes, each of which makes the parent recheck all rows.
                this.ObservableForProperty(vm => vm.SelectedAngle)
                    .Subscribe(_ => Parent.OnAnglesCollectionChanged());
            }

            public UploadGameAnglesViewModel Parent { get; }

            public bool IsNew { get; }

            /// <summary>
            /// Zero files gives 0; otherwise one extra unit is added to the count, so 3 files give
            /// (3 + 1) * 28 + 2 = 114.
            /// </summary>
            public double VideoFilesHeight => Files.Count == 0 ? 0 : ((Files.Count + 1) * 28) + 2;

            public int Order { get; }

            public ICommand AddFileCommand { get; }

            public ReactiveUI.IReactiveCommand RemoveFileCommand { get; }

            public ObservableCollection<GameRawVideoFileModel> Files { get; }

            public IEnumerable<NamedModel<int>> AllowedAngles { get; private set; }

            public NamedModel<int> SelectedAngle
            {
                get => _SelectedAngle;
                set => this.RaiseAndSetIfChanged(ref _SelectedAngle, value);
            }

            /// <summary>
            /// Gives a fixed label only for baseball and softball rows at Order 1 or 2, and an
            /// empty string for any other sport or order.
            /// </summary>
            public string Description
            {
                get
                {
                    switch (Parent._angleService.Sport)
                    {
                        case Sport.Baseball:
                        case Sport.Softball:
                            switch (Order)
                            {
                                case 1: return "(CF / Home Plate)";
                                case 2: return "(Home Plate)";
                            }
                            break;
                    }

                    return string.Empty;
                }
            }

            /// <summary>
            /// True when another row has the same angle ID selected; a row with no selection is
            /// never a duplicate.
            /// </summary>
            public bool IsDuplicateAngle => SelectedAngle != null && Parent.Angles.Except(new[] { this }).Any(a => a.SelectedAngle?.Model == SelectedAngle?.Model);

            /// <summary>
            /// The service gets this row's Order and every row's selected ID, with nulls for empty
            /// slots, in slot order. Only expected positions whose row is new are kept, using o - 1
            /// because orders are 1-based. If the service returns positions 1 and 3 and row 1 holds
            /// stored files, the message names only 3.
            /// </summary>
            public string ExpectedOrderErrorMessage
            {
                get
                {
                    var expectedOrders = Parent._angleService.GetExpectedOrder(Order, Parent.Angles.Select(a => a.SelectedAngle?.Model).ToArray());
                    expectedOrders = expectedOrders.Where(o => Parent.Angles[o - 1].IsNew).ToArray();

                    if (expectedOrders.Any())
                    {
                        return string.Format(Resources.Master.Error_ExpectedAngleOrder, SelectedAngle.Name, string.Join(" or ", expectedOrders));
                    }

                    return string.Empty;
                }
            }

            /// <summary>
            /// Empty when nothing is selected or the file count is within the service's maximum for
            /// the selected angle. Otherwise the text includes the angle name and that maximum.
            /// </summary>
            public string TooManyFilesErrorMessage
            {
                get
                {
                    if (SelectedAngle != null && Files.Count > Parent._angleService.GetMaxFilesForAngle(SelectedAngle.Model))
                    {
                        return string.Format(Resources.Master.Error_TooManyFiles, SelectedAngle?.Name, Parent._angleService.GetMaxFilesForAngle(SelectedAngle.Model));
                    }

                    return string.Empty;
                }
            }

            public NamedModel<bool> SelectedVideoSource
            {
                get => _selectedVideoSource;
                set => this.RaiseAndSetIfChanged(ref _selectedVideoSource, value);
            }

            /// <summary>
            /// Files added through AddFile are created without an UploadFileID, so 0 marks files
            /// that StartUpload still has to send.
            /// </summary>
            internal bool HasNewFiles => Files.Any(f => f.UploadFileID == 0);

            /// <summary>
            /// The display name comes from the user's angle list, with "Unknown" for an ID the user
            /// service does not list.
            /// </summary>
            private NamedModel<int> CreateAllowedAngle(int angleId)
            {
                var angle = Parent._userService.Angles.FirstOrDefault(a => a.AngleID == angleId);
                return new NamedModel<int>(angleId, angle?.AngleName ?? "Unknown");
            }

            /// <summary>
            /// Stored rows return early once they have a list. New rows ask the service for angles
            /// allowed at this Order, given the IDs selected in Parent.Angles. AllowedAngles is
            /// replaced, and a change raised, only when the new list is not equivalent to the
            /// current one, so unchanged lists do not disturb bindings.
            /// </summary>
            internal void UpdateAllowedAngles()
            {
                if (!IsNew && AllowedAngles != null)
                {
                    return;
                }

                var allowed = Parent._angleService.GetAllowedAngles(Order, Parent.Angles.Where(a => a.SelectedAngle != null).Select(a => a.SelectedAngle.Model)).Select(CreateAllowedAngle).ToList();

                if (AllowedAngles != null)
                {
                    if (AllowedAngles.IsEquivalentTo(allowed))
                    {
                        return;
                    }
                }

                AllowedAngles = allowed;
                this.RaisePropertyChanged(nameof(AllowedAngles));
            }

            /// <summary>
            /// Only allowed angles that no row in Parent.Angles has selected are offered to the
            /// service as candidates. The service's pick, which may be null, is then matched
            /// through FirstOrFirstOrDefault.
            /// </summary>
            private void SelectDefaultAngle()
            {
                int? defaultAngleId = Parent._angleService.GetDefaultAngle(
                    Order,
                    AllowedAngles.Where(a => !Parent.Angles.Any(aa => aa.SelectedAngle?.Model == a.Model)).Select(a => a.Model));

                SelectedAngle = AllowedAngles.FirstOrFirstOrDefault(a => a.Model == defaultAngleId);
            }

            /// <summary>
            /// Runs when the slot count changes: the row refreshes its allowed list and fills a
            /// selection only if it has none, so an existing choice is kept.
            /// </summary>
            private void OnTotalCameraAnglesChanged()
            {
                UpdateAllowedAngles();

                if (SelectedAngle == null)
                {
                    SelectDefaultAngle();
                }
            }

            /// <summary>
            /// An empty file pick changes nothing and raises nothing. A path is skipped only if a
            /// new file with that name is already in the list, so a name matching a stored, already
            /// uploaded file can still be added. The height and the parent's checks are refreshed
            /// once after the loop.
            /// </summary>
            private async Task AddFile(UploadType uploadType = UploadType.Game)
            {
                var files = await Parent._fileSystem.OpenFiles(uploadType);

                if (!files.Any())
                {
                    return;
                }

                foreach (var file in files)
                {
                    if (!Files.Any(f => f.UploadFileID == 0 && f.FileName == file))
                    {
                        Files.Add(new GameRawVideoFileModel
                        {
                            FileName = file
                        });
                    }
                }

                this.RaisePropertyChanged(nameof(VideoFilesHeight));
                Parent.OnAnglesCollectionChanged();
            }

            /// <summary>
            /// Removing a file also changes the height and may clear a too-many-files error or
            /// CanContinue, so both are raised.
            /// </summary>
            private void RemoveFile(GameRawVideoFileModel file)
            {
                Files.Remove(file);

                this.RaisePropertyChanged(nameof(VideoFilesHeight));
                Parent.OnAnglesCollectionChanged();
            }
        }

        private readonly IFileSystemService _fileSystem;
        private readonly IUserService _userService;
        private readonly IUserPreferencesService _userPreferences;
        private readonly INotificationService _notifications;
        private readonly ICameraAngleServiceFactory _cameraAngleServiceFactory;
        private readonly IAppWindowManager _windowManager;

        /// <summary>
        /// Assigned only in Initialize, so members that read it, such as RequiredVideoAnglesText,
        /// ValidationStatus and the rows' messages, need Parameter to have been set first.
        /// </summary>
        private ICameraAngleService _angleService;
        private MultiAngleUploadConfiguration _parameter;

        public UploadGameAnglesViewModel(
            IScreen screen,
            INavigationService navigation,
            IUploadService uploadService,
            IDataService dataService,
            IFileSystemService fileSystem,
            IUserService userService,
            IUserPreferencesService userPreferences,
            INotificationService notifications,
            ICameraAngleServiceFactory cameraAngleServiceFactory,
            IAppWindowManager windowManager) : base(screen, navigation, uploadService, dataService)
        {
            CommonContract.RequiresArgumentNotNull(fileSystem != null, nameof(fileSystem));
            CommonContract.RequiresArgumentNotNull(userService != null, nameof(userService));
            CommonContract.RequiresArgumentNotNull(userPreferences != null, nameof(userPreferences));
            CommonContract.RequiresArgumentNotNull(notifications != null, nameof(notifications));
            CommonContract.RequiresArgumentNotNull(cameraAngleServiceFactory != null, nameof(cameraAngleServiceFactory));

            _fileSystem = fileSystem;
            _userService = userService;
            _userPreferences = userPreferences;
            _notifications = notifications;
            _cameraAngleServiceFactory = cameraAngleServiceFactory;
            _windowManager = windowManager;

            // Any add, remove or clear of slots, including the ones in Initialize and the
            // TotalCameraAngles setter, re-evaluates the whole page.
            Angles.CollectionChanged += (_, __) => OnAnglesCollectionChanged();

            ChangeRipDirectoryCommand = ReactiveUI.ReactiveCommand.CreateFromTask(() => Extensions.ChangeRipDirectory(_userPreferences, _uploadService, _windowManager, _notifications));
        }

        public override string UrlPathSegment => "Upload/AnglesGame";

        public ObservableCollection<UploadGameAngleFilesViewModel> Angles { get; } = new ObservableCollection<UploadGameAngleFilesViewModel>();

        /// <summary>
        /// A new configuration rebuilds all rows through Initialize. Initialize runs synchronously
        /// only up to its first await, so the rows may still be loading when GameName is raised.
        /// </summary>
        public MultiAngleUploadConfiguration Parameter
        {
            get => _parameter;
            set
            {
                if (_parameter == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _parameter, value);

                Initialize();

                this.RaisePropertyChanged(nameof(GameName));
            }
        }

        /// <summary>
        /// Returns null for sports other than baseball and softball. It reads the angle service's
        /// sport, while UploadInstructions reads the user preferences' sport.
        /// </summary>
        public string RequiredVideoAnglesText
        {
            get
            {
                switch (_angleService.Sport)
                {
                    case Sport.Baseball:
                    case Sport.Softball:
                        return Resources.Master.BroadcastOrCF;
                }

                return null;
            }
        }

        public string UploadInstructions
        {
            get
            {
                switch (_userPreferences.Sport)
                {
                    case Sport.Baseball:
                    case Sport.Softball:
                        return Resources.UploadInstructions.GameAnglesBaseball;

                    default:
                        return Resources.UploadInstructions.GameAngles;
                }
            }
        }

        public ICommand ChangeRipDirectoryCommand { get; }

        public IEnumerable<int> TotalCameraAnglesOptions { get; private set; }

        /// <summary>
        /// Joins the game date, a space and the name with each "@" replaced, so a name
        /// "Tigers@Bears" becomes "Tigers vs. Bears".
        /// </summary>
        public string GameName =>
            Parameter == null ? string.Empty
                : (Parameter.Game.GameDate + " " + Parameter.Game.GameName
                    .Replace("@", " vs. "));

        /// <summary>
        /// Three checks run in order. It is false with no slots. It is false when no slot has a new
        /// file, including when there are no files at all, since All on an empty sequence is true.
        /// It is false when two slots select the same angle ID. Slots with no selection are ignored
        /// by the duplicate check.
        /// </summary>
        public bool CanContinue
        {
            get
            {
                if (Angles.IsEmpty())
                {
                    return false;
                }

                if (Angles.SelectMany(a => a.Files).All(f => f.UploadFileID != 0))
                {
                    return false;
                }

                if (Angles.Where(a => a.SelectedAngle != null).GroupBy(a => a.SelectedAngle.Model).Any(g => g.Count() > 1))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The count is always the size of Angles, so setting the value resizes the collection
        /// rather than storing a number.
        /// </summary>
        public int TotalCameraAngles
        {
            get => Angles.Count;

            // Zero, negative or unchanged values are ignored. Growing adds blank rows one at a
            // time, so each new row sees the earlier ones when it picks a default. Shrinking
            // always removes the last row, because TotalCameraAngles - 1 is the current last
            // index. The final notification reaches every remaining row's subscription.
            set
            {
                if (value <= 0)
                {
                    return;
                }

                if (value == TotalCameraAngles)
                {
                    return;
                }

                while (Angles.Count < value)
                {
                    Angles.Add(new UploadGameAngleFilesViewModel(this));
                }

                while (value < Angles.Count)
                {
                    Angles.RemoveAt(TotalCameraAngles - 1);
                }

                this.RaisePropertyChanged(nameof(TotalCameraAngles));
            }
        }

        /// <summary>
        /// Only slots with a selected angle are passed, as (angle ID, file count) pairs, and the
        /// service's tri-state result is returned as is.
        /// </summary>
        public bool? ValidationStatus
        {
            get
            {
                var angles = Angles.Where(a => a.SelectedAngle != null)
                    .Select(a => new KeyValuePair<int, int>(a.SelectedAngle.Model, a.Files.Count))
                    .ToArray();

                return _angleService.Validate(angles);
            }
        }

        protected override IObservable<bool> CreateCanContinueObservable()
        {
            return this.WhenAnyValue(vm => vm.CanContinue);
        }

        /// <summary>
        /// Files with AngleID 0 are dropped before grouping. OrderAngles yields one entry per slot:
        /// an ID gives a stored row with that angle's files, and null gives a blank new row.
        /// Loading fails with an exception if the data service returns null.
        /// </summary>
        private async void Initialize()
        {
            _angleService = _cameraAngleServiceFactory.GetService();

            Angles.Clear();

            var files = await _dataService.GetGameRawVideoFiles(Parameter.Game.GameID);

            if (files == null)
            {
                throw new Exception("Failed to load game video files from database.");
            }

            files = files.Where(f => f.AngleID != 0).ToList();

            var filesPerAngle = files.GroupBy(f => f.AngleID)
                .ToDictionary(g => (int)g.Key, g => g.ToArray());

            foreach (var angle in _angleService.OrderAngles(files))
            {
                if (angle != null)
                {
                    Angles.Add(new UploadGameAngleFilesViewModel(this, angle, filesPerAngle[angle.Value]));
                }
                else
                {
                    Angles.Add(new UploadGameAngleFilesViewModel(this));
                }
            }

            // With stored rows, the options run from the current count up to MaxCameraAngles and
            // never drop below the current count. A maximum of 4 with 2 rows gives 2, 3, 4, and 5
            // rows with a maximum of 4 gives only 5. Assigning the same count is a no-op in the
            // setter, hence the explicit raise.
            if (Angles.Any())
            {
                int maxToAdd = _angleService.MaxCameraAngles - Angles.Count;
                if (maxToAdd < 0)
                {
                    maxToAdd = 0;
                }

                // Add a little flexibility just in case.
                TotalCameraAnglesOptions = Enumerable.Range(Angles.Count, maxToAdd + 1).ToArray();
                this.RaisePropertyChanged(nameof(TotalCameraAnglesOptions));

                TotalCameraAngles = Angles.Count;
                this.RaisePropertyChanged(nameof(TotalCameraAngles));
            }
            else
            {
                // With no stored rows, the options are 1 to MaxCameraAngles. A saved preference is
                // used only within that range, otherwise the service's default count.
                TotalCameraAnglesOptions = Enumerable.Range(1, _angleService.MaxCameraAngles).ToArray();
                this.RaisePropertyChanged(nameof(TotalCameraAnglesOptions));

                if (_userPreferences.TotalCameraAngles > 0 && _userPreferences.TotalCameraAngles <= _angleService.MaxCameraAngles)
                {
                    TotalCameraAngles = _userPreferences.TotalCameraAngles;
                }
                else
                {
                    TotalCameraAngles = _angleService.DefaultCameraAngles;
                }

                this.RaisePropertyChanged(nameof(TotalCameraAngles));
            }
        }

        /// <summary>
        /// Called for collection changes, selection changes and file changes in any row. Every row
        /// is refreshed, because one row's selection or files can change another row's allowed
        /// angles, duplicate flag and order or count errors.
        /// </summary>
        private void OnAnglesCollectionChanged()
        {
            this.RaisePropertyChanged(nameof(CanContinue));
            this.RaisePropertyChanged(nameof(ValidationStatus));

            foreach (var angle in Angles)
            {
                angle.UpdateAllowedAngles();

                // All angles must update now after changing any other angle since the allowed angles might have changed.
                angle.RaisePropertyChanged(nameof(UploadGameAngleFilesViewModel.IsDuplicateAngle));
                angle.RaisePropertyChanged(nameof(UploadGameAngleFilesViewModel.ExpectedOrderErrorMessage));
                angle.RaisePropertyChanged(nameof(UploadGameAngleFilesViewModel.TooManyFilesErrorMessage));
            }
        }

        /// <summary>
        /// Collects four kinds of problems: duplicate angles, selected angles with no files, too
        /// many files (joined with commas) and expected-order errors (one per line). Each section
        /// after the first is preceded by a blank line. With no problems it returns true without
        /// showing anything; otherwise it shows one error dialog and returns false.
        /// </summary>
        private async Task<bool> Validate()
        {
            var message = new StringBuilder();

            var anglesString = string.Join(", ", Angles.Where(a => a.IsDuplicateAngle && a.SelectedAngle != null).Select(a => a.SelectedAngle.Name));

            if (!string.IsNullOrEmpty(anglesString))
            {
                message.AppendFormat(Resources.Master.Error_DuplicateCameraAngle, anglesString);
                message.AppendLine();
            }

            anglesString = string.Join(", ", Angles.Where(a => a.Files.IsEmpty() && a.SelectedAngle != null).Select(a => a.SelectedAngle.Name));

            if (!string.IsNullOrEmpty(anglesString))
            {
                message.AppendLine();
                message.AppendFormat(Resources.Master.Error_CameraAngleNoFiles, anglesString);
                message.AppendLine();
            }

            anglesString = string.Join(", ", Angles.Select(a => a.TooManyFilesErrorMessage).Where(s => !string.IsNullOrEmpty(s)));

            if (!string.IsNullOrEmpty(anglesString))
            {
                message.AppendLine();
                message.AppendLine(anglesString);
            }

            var errorOrder = string.Join(Environment.NewLine, Angles.Select(a => a.ExpectedOrderErrorMessage).Where(s => !string.IsNullOrEmpty(s)));

            if (!string.IsNullOrEmpty(errorOrder))
            {
                message.AppendLine();
                message.AppendLine(errorOrder);
            }

            if (message.Length == 0)
            {
                return true;
            }

            await _notifications.ShowMessage(message.ToString(), Resources.Master.Stop, MessageButtons.OK, MessageIcon.Error);

            return false;
        }

        /// <summary>
        /// Validation runs first, so a failed check stops before the configuration or preferences
        /// are touched. The chosen slot count is saved as the preference for the next game.
        /// </summary>
        protected override async void StartUpload()
        {
            if (!await Validate())
            {
                return;
            }

            var upload = Parameter;

            if (upload == null)
            {
                return;
            }

            upload.CommentText = CommentText;
            _userPreferences.TotalCameraAngles = TotalCameraAngles;

            // Only rows with a selected angle and at least one new file are sent, with their
            // Order. Only the new files are listed, so stored files are not uploaded again.
            foreach (var angleModel in Angles.Where(a => a.HasNewFiles && a.SelectedAngle != null))
            {
                var angle = upload.Angles.Add(angleModel.SelectedAngle.Model, angleModel.SelectedAngle.Name, angleModel.Order);
                angle.IsHD = true;
                angle.IsTV = (bool)angleModel.SelectedVideoSource;
                angle.Files = angleModel.Files.Where(f => f.UploadFileID == 0).Select(f => f.FileName).ToArray();
            }

            // If the configuration still has no angles after the loop, nothing is queued and the
            // page stays open; otherwise the upload is created and navigation returns to the home
            // screen.
            if (upload.Angles.IsEmpty())
            {
                return;
            }

            _uploadService.CreateUpload(upload);
            _navigation.NavigateBackTo<HomeScreenViewModel>();
        }
    }
}
