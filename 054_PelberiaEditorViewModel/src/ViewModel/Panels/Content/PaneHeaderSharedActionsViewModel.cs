/*
 * Holds the pane-header commands that request a new live-capture edit or a video import, both by
 * raising NewEditRequestEvent with the matching EditDataEventArgs. Whether each command can run
 * comes from the live-capture state service and the scope access provider. This is re-queried when
 * application permissions change or when the live-capture state changes. Both subscriptions go
 * into Disposables so they end with the view model, and the live-capture one is moved to the main
 * thread before it touches the command.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content
{
    public class PaneHeaderSharedActionsViewModel: ReactiveViewModelWithEvents
    {
        private readonly ILiveCaptureStateService _liveCaptureStateService;
        private readonly IScopeAccessProvider _scopeAccess;
        private readonly ISchedulerProvider _schedulerProvider;
        public ILivePreviewControlViewModel LivePreviewControl { get; }

        public IDelegateCommand CreateLiveCaptureEditCommand { get; }
        public IDelegateCommand ImportVideoCommand { get; }

        public PaneHeaderSharedActionsViewModel(
            ILivePreviewControlViewModel livePreviewControl,
            ILiveCaptureStateService liveCaptureStateService,
            IScopeAccessProvider scopeAccess,
            IMvvmManager mvvm,
            IEventManager eventsManager,
            ISchedulerProvider schedulerProvider) : base(eventsManager)
        {
            _liveCaptureStateService = liveCaptureStateService;
            _scopeAccess = scopeAccess;
            // The live-capture subscription below needs the scheduler, so a null one fails here at
            // construction rather than later.
            _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
            LivePreviewControl = livePreviewControl;

            CreateLiveCaptureEditCommand = mvvm.CreateCommand(DoCreateLiveCaptureEdit, CanCreateLiveCaptureEdit);
            ImportVideoCommand = mvvm.CreateCommand(DoImportVideo, CanImportVideo);

            Disposables.Add(EventManager
                .GetEvent<ApplicationPermissionsChangedEvent>()
                .Subscribe(_ => RefreshCommands()));

            // Only the live-capture command depends on this state, so only its can-execute is
            // raised.
            Disposables.Add(liveCaptureStateService.StateChanged
                .ObserveOnMainThread(_schedulerProvider)
                .Subscribe((List<LiveCaptureTask> _) => CreateLiveCaptureEditCommand.RaiseCanExecuteChanged()));
        }

        public void RefreshCommands()
        {
            // Both commands are invalidated together on a permission change, whatever state each
            // one reads.
            this.InvalidateCommands(new IDelegateCommand[]
            {
                CreateLiveCaptureEditCommand, ImportVideoCommand
            });
        }

        private void DoCreateLiveCaptureEdit()
        {
            EventManager.Raise<NewEditRequestEvent, EditDataEventArgs>(EditDataEventArgs.ForLiveCapture());
        }

        /// <summary>
        /// Disabled while a live capture is running, so a second capture edit cannot be requested
        /// during it.
        /// </summary>
        public bool CanCreateLiveCaptureEdit()
        {
            return !_liveCaptureStateService.IsLiveCaptureRunning;
        }

        private void DoImportVideo()
        {
            EventManager.Raise<NewEditRequestEvent, EditDataEventArgs>(
                EditDataEventArgs.ForImportVideo());
        }

        public bool CanImportVideo()
        {
            return _scopeAccess.ImportVideo;
        }
    }
}
