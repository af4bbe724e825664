/*
 * Collects the settings for exporting one edit: a root folder, a subfolder name, the destination,
 * which content to export, and the single-MP4 and text-overlay options. The constructor wires
 * reactive subscriptions first, then restores the last-used choices from the options provider and
 * cuts them back to what the current destination and access scope allow. Setting RootPath
 * re-derives a subfolder name that does not collide with existing folders, and both path fields
 * carry validation rules. Accept asks before replacing an existing subfolder, then saves the
 * choices so the next dialog starts from them.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.States;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Controls;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using LanvaLix.Editor;
using LanvaLix.Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public sealed partial class ExportEditDialogViewModel : DialogValidationViewModel
    {
        private readonly IOptionsProvider _options;
        private readonly IUserConfigurationService _configuration;
        private readonly IScopeAccessProvider _scopeAccessProvider;
        private readonly IFileSystemHelper _fileSystemHelper;
        private readonly ISettings _settings;
        private readonly CustomerEdit _edit;
        /// <summary>
        /// Fixed at construction; SetExportDestination reads it to reset the content choice.
        /// </summary>
        private readonly bool _isSelectionEmpty;
        /// <summary>
        /// Both helpers are fed from ExportTo in the constructor; the matching properties only read
        /// their Value.
        /// </summary>
        private readonly ObservableAsPropertyHelper<bool> _isSelectionEnabled;
        private readonly ObservableAsPropertyHelper<bool> _canExportSelectedClips;

        /// <summary>
        /// Holds a placeholder until the constructor assigns the export root; each later change to
        /// a valid path recomputes EditFolder.
        /// </summary>
        [Reactive]
        public partial string? RootPath { get; [MemberNotNull(nameof(RootPath))] set; } = "Untitled";
        [Reactive]
        public partial string? EditFolder { get; [MemberNotNull(nameof(EditFolder))] set; }
        
        /// <summary>
        /// Assumes EditFolder is already set, which the RootPath subscription does once the root
        /// path is valid.
        /// </summary>
        public string GetEditFolderTrimmed() => EditFolder!.Trim();

        /// <summary>
        /// True only for an OutputPackage edit sent to the Library.
        /// </summary>
        public bool IsPackageForTeamSourceEdit => _edit.EditType == EditType.OutputPackage && ExportTo == ExportDestination.Library;

         public bool IsCopyOfEdit => ExportTo == ExportDestination.Library;

        /// <summary>
        /// Text overlay is offered only for clip exports (all or selected) to the Editor; video
        /// segments never qualify.
        /// </summary>
        public bool CanIncludeTextOverlay => (ExportContent == ExportContent.AllClips || ExportContent == ExportContent.SelectedClips) && ExportTo == ExportDestination.Editor;

        public ICommand ChangeFolderCommand { get; }
        public ICommand SetExportDestinationCommand { get; }
        private ExportDestination _exportTo;
        public ExportDestination ExportTo { get => _exportTo; set => this.RaiseAndSetIfChanged(ref _exportTo, value); }

        private ExportContent _exportContent;
        public ExportContent ExportContent { get => _exportContent; set => this.RaiseAndSetIfChanged(ref _exportContent, value); }

        private bool _singleMp4;
        public bool SingleMp4 { get => _singleMp4; set => this.RaiseAndSetIfChanged(ref _singleMp4, value); }

        public bool CanExpress => ExportTo == ExportDestination.Editor;
        /// <summary>
        /// For example, Editor with SingleMp4 on gives false, and any non-Editor destination gives
        /// false. The value is stored in the options on save.
        /// </summary>
        public bool Express => CanExpress && !IncludeTextOverlay && !SingleMp4;
        /// <summary>
        /// Needs both the scope permission and the Editor destination.
        /// </summary>
        public bool CanSingleMp4 => _scopeAccessProvider.SingleFileExport && ExportTo == ExportDestination.Editor;
        public bool CanExportPlaylistData => _scopeAccessProvider.ExportPlaylistData;
        private bool _includeTextOverlay;
        public bool IncludeTextOverlay { get => _includeTextOverlay; set => this.RaiseAndSetIfChanged(ref _includeTextOverlay, value); }
         
        
        public bool IsSelectionEnabled => _isSelectionEnabled.Value;

        public bool CanExportSelectedClips => _canExportSelectedClips.Value;
        

        public bool IsCsvOnly => ExportTo == ExportDestination.Csv;

        public bool CanExportFullEdit { get; }
        public bool CanExportVideoSegments { get; }

        /// <summary>
        /// Builds fresh entries on each read. AllClips is always enabled, SelectedClips follows
        /// CanExportSelectedClips, and AllVideoSegments appears only when segments were allowed at
        /// construction.
        /// </summary>
        public IEnumerable<ExportContentViewModel> AvailableExportContents
        {
            get
            {
                yield return new ExportContentViewModel(ExportContent.AllClips, true);
                yield return new ExportContentViewModel(ExportContent.SelectedClips, CanExportSelectedClips);
                if (CanExportVideoSegments)
                {
                    yield return new ExportContentViewModel(ExportContent.AllVideoSegments, true);
                }
            }
        }
        
        public ExportEditDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, ContextBroker contextBroker, IUserConfigurationService configuration , IScopeAccessProvider scopeAccessProvider, IFileSystemHelper fileSystemHelper,
            IExportFolderProvider exportFolderProvider, ISettings settings, CustomerEdit edit, string userName, string paneHeader, bool isSelectionEmpty, bool forceSelectionAsDefault, bool canExportFullEdit, bool canExportVideoSegments): base(infrastructureBroker, appBroker)
        {
            _options = contextBroker.OptionsProvider;
            _configuration = configuration;
            _scopeAccessProvider = scopeAccessProvider;
            _isSelectionEmpty = isSelectionEmpty;
            CanExportFullEdit = canExportFullEdit;
            CanExportVideoSegments = canExportVideoSegments;
            _fileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
            _settings = settings;
            _edit = edit;
            // Assigned to RootPath further down, after the RootPath subscription exists, so that
            // assignment also produces the first EditFolder.
            var exportRoot = exportFolderProvider.GetOrCreateExportFolder(userName, "MyEdits");
            this.WhenAnyValue(x => x.RootPath)
                .ObserveOnUI()
                .Subscribe(rootPath =>
                {
                    // An invalid root leaves EditFolder as it is; the RootPath validation rule
                    // reports the problem.
                    if (_fileSystemHelper.IsValidPath(rootPath))
                    {
                        EditFolder = GetEditSubFolder();
                    }
                })
                .DisposeWith(Disposables);
            // These computed properties are plain getters, so their change has to be raised by
            // hand whenever the destination changes.
            this.WhenAnyValue(vm => vm.ExportTo).Subscribe(exportTo =>
            {
                this.RaisePropertyChanged(nameof(IsPackageForTeamSourceEdit), nameof(CanIncludeTextOverlay), nameof(CanSingleMp4), nameof(CanExpress), nameof(IsCopyOfEdit), nameof(IsCsvOnly));
            }).DisposeWith(Disposables);
            this.WhenAnyValue(vm => vm.ExportContent).Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(CanIncludeTextOverlay));
            }).DisposeWith(Disposables);
            this.SetupAutoRestoreProperty(vm => vm.SingleMp4, vm => vm.CanSingleMp4).DisposeWith(Disposables);
            this.SetupAutoRestoreProperty(vm => vm.IncludeTextOverlay, vm => vm.CanIncludeTextOverlay).DisposeWith(Disposables);
            RootPath = exportRoot;
            Title = $"Export - Edit - {paneHeader}";
            ChangeFolderCommand = MvvmManager.CreateCommand(async () => await DoChangeFolder().ConfigureAwait(true));
            SetExportDestinationCommand = MvvmManager.CreateCommand<ExportDestination>(SetExportDestination);
            // Restores the last destination. Library falls back to Editor when this edit may not
            // be exported in full.
            ExportTo = _options.Current.ExportOptions.ExportDestination;
            if (ExportTo == ExportDestination.Library && !CanExportFullEdit)
            {
                ExportTo = ExportDestination.Editor;
            }
            // Must come before the next two lines, because CanIncludeTextOverlay depends on
            // ExportContent.
            ExportContent = _options.Current.ExportOptions.ExportContent;
         
            // Saved flags are ANDed with current availability, so a saved true is dropped when the
            // destination no longer allows it.
            SingleMp4 = _options.Current.ExportOptions.SingleMp4 && CanSingleMp4;
            IncludeTextOverlay = _options.Current.ExportOptions.IncludeTextOverlay && CanIncludeTextOverlay;
            // ValidatePath returns a pair; an invalid result becomes a failed state carrying its
            // error message.
            this.ValidationRule(vm => vm.RootPath, this.WhenAnyValue(x => x.RootPath)
                .Select(x => _fileSystemHelper.ValidatePath(x))
                .Select(o =>
                { 
                    if (!o.valid)
                    {
                        return new ValidationState(false, o.errorMessage);   
                    }
                    return ValidationState.Valid;
                })).DisposeWith(Disposables);
            // Re-evaluated whenever either the root or the folder name changes, because the folder
            // is checked in combination with the root.
            this.ValidationRule(vm => vm.EditFolder, this.WhenAnyValue(x => x.RootPath, x => x.EditFolder, (rootPath, editFolder) => (rootPath, editFolder))
                .Select(x => _fileSystemHelper.IsValidFolderPath(x.rootPath , x.editFolder))
                .Select(o =>
                { 
                    if (!o.valid)
                    {
                        return new ValidationState(false, o.errorMessage);   
                    }
                    return ValidationState.Valid;
                })).DisposeWith(Disposables);
            // Selection-based export is possible only for the Editor and Download destinations.
            _isSelectionEnabled = this.WhenAnyValue(o => o.ExportTo)
                .Select(o => o == ExportDestination.Editor || o == ExportDestination.Download)
                .ToProperty(this, o => o.IsSelectionEnabled).DisposeWith(Disposables);
            // Also requires a non-empty selection; this uses the constructor argument, which holds
            // the same value as _isSelectionEmpty.
            _canExportSelectedClips = this.WhenAnyValue(o => o.ExportTo)
                .Select(o => !isSelectionEmpty && (o == ExportDestination.Editor || o == ExportDestination.Download))
                .ToProperty(this, o => o.CanExportSelectedClips).DisposeWith(Disposables);
            // AvailableExportContents is rebuilt on every read. Raising its change makes the list
            // pick up the new CanExportSelectedClips; ExportContent is raised after it so that the
            // rebuilt list selects the current choice again.
            this.WhenAnyValue(x => x.CanExportSelectedClips, x => x.CanExportVideoSegments).Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(AvailableExportContents), nameof(ExportContent));
            }).DisposeWith(Disposables);
            // When asked, SelectedClips wins if it is enabled, and the early return skips the
            // fallback below.
            if (forceSelectionAsDefault)
            {
                if (AvailableExportContents.Any(x => x.ExportContent == ExportContent.SelectedClips && x.IsEnabled))
                {
                    ExportContent = ExportContent.SelectedClips;
                    return;
                }
            }
            // A restored choice that is missing or disabled, such as AllVideoSegments when
            // segments are not allowed or SelectedClips with an empty selection, falls back to the
            // first entry, AllClips.
            if (!AvailableExportContents.Any(x => x.ExportContent == ExportContent && x.IsEnabled))
            {
                ExportContent = AvailableExportContents.First().ExportContent;
            }
        }

        /// <summary>
        /// Target of SetExportDestinationCommand. With an empty selection SelectedClips is never
        /// available, so the content is reset to AllClips; this also replaces AllVideoSegments.
        /// </summary>
        internal void SetExportDestination(ExportDestination destination)
        {
            ExportTo = destination;
            if (_isSelectionEmpty)
            {
                ExportContent = ExportContent.AllClips;
            }
        }

        public override void Accept()
        {
            // Validation failures stop here, before any file system check.
            if (!CanAccept()) return;

            var fullExportPath = Path.Combine(RootPath!, EditFolder!);
            // If the subfolder already exists, saving and closing happen only inside the
            // confirmation callback. The return below keeps the code from also accepting without
            // that confirmation.
            if (_fileSystemHelper.DirectoryExists(fullExportPath))
            {
                DialogService.ConfirmDialog("Confirm Export", $"Subfolder '{EditFolder}' already exists. {Environment.NewLine}Do you want to replace it?", confirmed =>
                {
                    if (confirmed)
                    {
                        SaveUserOptions();
                        base.Accept();
                    }
                });
                return;
            }
            SaveUserOptions();
            base.Accept();
        }

        /// <summary>
        /// Writes the current choices back into the options so the constructor restores them next
        /// time. It also stores the root path in settings under the export-location key, then saves
        /// the configuration.
        /// </summary>
        private void SaveUserOptions()
        {
            _options.Current.Update(x =>
            {
                x.ExportDestination = ExportTo;
                x.ExportContent = ExportContent;
                x.SingleMp4 = SingleMp4;
                x.IncludeTextOverlay = IncludeTextOverlay;
                x.Express = Express;
            });
            _settings.Set(global::Pelberia.Editor.Model.Constants.Storage.ConfigurationRootExportLocation, RootPath);
            _configuration.Save(true);
        }

        /// <summary>
        /// Picks a free subfolder name under RootPath. On the first call the name comes from the
        /// edit title, made into a valid file name. After that the current name is parsed as "base
        /// - n" and n keeps counting upward. Example: "Clip - 2" while "Clip - 2" and "Clip - 3"
        /// both exist gives "Clip - 4". "Clip" gives "Clip - 1" if "Clip" exists.
        /// </summary>
        private string GetEditSubFolder()
        {
            string baseFolderName;
            string editFolderFullString;
            var nextFolder = 0;
            if (EditFolder is null)
            {
                baseFolderName = _fileSystemHelper.GetValidFileName(_edit.Title);
                editFolderFullString = baseFolderName;
            }
            else
            {
                editFolderFullString = EditFolder;
                baseFolderName = EditFolder;
                // Only an exact two-part split with a number that fits a ushort counts as a
                // suffix. "A - B - 2" splits into three parts, so the whole string stays the base
                // and the next free name becomes "A - B - 2 - 1".
                var parts = EditFolder.Split([" - "], StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && ushort.TryParse(parts[1], out var suffix))
                {
                    baseFolderName = parts[0];
                    nextFolder = suffix;
                }
            }

            try
            {
                // When the root does not exist yet, the name is returned without any collision
                // check.
                if (_fileSystemHelper.DirectoryExists(RootPath))
                {
                    while (_fileSystemHelper.DirectoryExists(Path.Combine(RootPath, editFolderFullString)))
                    {
                        nextFolder++;
                        editFolderFullString = $"{baseFolderName} - {nextFolder}";
                    }       
                }
                return editFolderFullString;
            }
            catch(Exception ex)
            {
                // Any file system error is logged, and the fixed name "Edit" is used instead.
                Log.Error(ex, "Invalid folder name upon Export, path: {path}", editFolderFullString);
                return "Edit";
            }
        }

        /// <summary>
        /// Opens the folder picker at the current root. Picking the same folder or an invalid path
        /// changes nothing. A new root triggers the RootPath subscription, which keeps the current
        /// folder name's base and checks it for collisions under the new root.
        /// </summary>
        public async Task DoChangeFolder()
        {
            try
            {
                var directory = await DialogService.OpenFolderDialogAsync(RootPath);
                if (RootPath == directory || !_fileSystemHelper.IsValidPath(directory))
                {
                    return;
                }
                RootPath = directory;
            }
            catch (Exception ex)
            {
                // Errors are logged and also shown to the user; RootPath stays unchanged.
                Log.Error(ex, "DoChangeFolder failed");
                await DialogService.MessageBoxAsync(Strings.SynergyEditorErrorTitle, "There was an error trying to select the export folder").ConfigureAwait(true);
            }
        }
    }
}
