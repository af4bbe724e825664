/*
 * Shows one asset in a pane. Init looks the asset up by id, ties the header title to its name,
 * fetches its event history and registers the pane's placement with the panes manager. A
 * subscription to the asset manager's change sets swaps in the replacement view model whenever a
 * change carries the same asset id, and the event log follows whichever asset is current. Disposal
 * unregisters the placement and ends all subscriptions.
 */
using ReactiveUI;

using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using System.Reactive.Disposables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DynamicData;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using System.Reactive.Linq;
using Pelberia.Client;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class VideoAssetPaneViewModel : PanelBaseViewModel
    {
        public AssetViewModel Asset
        {
            get => _asset;
            private set => this.RaiseAndSetIfChanged(ref _asset, value);
        }
        private AssetViewModel _asset;
        /// <summary>
        /// Holds every subscription the pane makes and is disposed in Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposables = new ();
        private readonly ReadOnlyObservableCollection<string> _events;

        /// <summary>
        /// The event log of the shown asset, following the asset when a sync replaces it.
        /// </summary>
        public ReadOnlyObservableCollection<string> Events => _events;

        private readonly IAssetManager _assetManager;
        private readonly IAssetPanesManager _assetPanesManager;
        private readonly IDialogService _dialogService;
        public override IEnumerable<ContextMenuItemViewModel> ContextMenuItems
        {
            get
            {
                // Close is the only context menu entry.
                yield return new ContextMenuItemViewModel("Close", CloseByUserCommand);
            }
        }

        public VideoAssetPaneViewModel(PanelPlacement placement,
                                       string title,
                                       AppBroker appBroker,
                                       InfrastructureBroker infrastructureBroker,
                                       IAssetManager assetManager,
                                       IAssetPanesManager assetPanesManager)
            : base(placement,
                   appBroker,
                   infrastructureBroker)
        {
            Header.Title = title;
            _assetManager = assetManager;
            _assetPanesManager = assetPanesManager;
            _dialogService = infrastructureBroker.DialogService;

            // This is subscribed in the constructor, before Init assigns Asset, and
            // SyncAssetsChanges skips change sets that arrive before then.
            _assetManager.Connect().SubscribeAsync(SyncAssetsChanges).DisposeWith(_disposables);

            // The history is fetched off the UI thread, so the log reaches the view on the main thread.
            this.WhenAnyValue(o => o.Asset)
                .Where(asset => asset is not null)
                .Select(asset => asset.AssetOperationsMonitor.Events)
                .Switch()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _events)
                .Subscribe()
                .DisposeWith(_disposables);
        }

        public override PanelDescriptor GetDescriptor() =>
            new(Placement)
            {
                Id = PanelId.GetHashCode(),
                PlaylistType = default
            };

        public override void Activate()
        {
            base.Activate();
            RaiseActivePanelChangedEvent(false);
        }

        protected override Task DoTitleChangedAsync(string title)
        {
            // A rename reaches the asset only when the title is non-null and differs from the
            // current name.
            if(title is not null &&
              Asset.Name != title)
            {
                Asset.Name = title;
            }

            return Task.CompletedTask;
        }

        private async Task SyncAssetsChanges(IChangeSet<AssetViewModel, string> changeSet)
        {
            var assetId = Asset?.AssetId;
            // Until an asset is shown, change sets are skipped.
            if(assetId is null) return;
            foreach(var change in changeSet)
            {
                // Each change whose current item has the shown asset's id replaces Asset and
                // refetches its history; changes without a current item compare as null and are
                // passed over.
                if (change.Current?.AssetId == assetId)
                {
                    Asset = change.Current;
                    await _assetManager.FetchEventHistory(Asset).ConfigureAwait(false);
                }
            }
        }

        public async Task<bool> Init(string assetId)
        {
            try
            {
                Asset = _assetManager.GetAsset(assetId);
                // A missing asset becomes an ArgumentException, which the catch below turns into a
                // warning, a dialog and a false result.
                if(Asset is null) throw new ArgumentException($"Asset with ID {assetId} not found.", nameof(assetId));

                // The path goes through Asset, so the header keeps tracking the name after a sync
                // replaces the asset.
                this.WhenAnyValue(o => o.Asset.Name)
                    .Subscribe(name =>
                    {
                        Header.Title = name;
                    })
                    .DisposeWith(_disposables);

                await _assetManager.FetchEventHistory(Asset).ConfigureAwait(false);

                // The placement is registered only after the history fetch completes.
                _assetPanesManager.OpenedAt(Asset.AssetId, Placement);
                return true;
            }

            catch(Exception e)
            {
                // Any failure, whether the lookup or the fetch, is logged as a warning and
                // reported to the user in a message box.
                FailedToInitializeView(e);
            }

            return false;
        }

        private void FailedToInitializeView(Exception ex)
        {
            Logger.Warning(ex, "Failed to initialize Asset frame");
            _dialogService.MessageBox("Failed to Load Asset", "An unexpected problem prevented this frame from opening without errors. Please try to open it again.");
        }

        protected override void Dispose(bool disposing)
        {
            // ClosedAt is called only when an asset was assigned.
            if(Asset is not null)
            {
                _assetPanesManager.ClosedAt(Asset.AssetId, Placement);
            }
            _disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
