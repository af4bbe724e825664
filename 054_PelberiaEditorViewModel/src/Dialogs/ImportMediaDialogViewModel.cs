/*
 * Backs a media import dialog with two pages of assets, MyAssets for locally stored ones and
 * CloudAssets for the current user's team uploads, and leaves out any asset ID in the referenced
 * list. The constructor sets up sorting and selection tracking, then starts both loads on the
 * thread pool. The local load merges database records with IDs found only on disk, fills in size
 * on disk, and subscribes to repository entries whose changes are batched per second and applied
 * on the main thread. The cloud load labels each upload by checking how much of it is present
 * under two local storage roots. Dispose releases the change subject and both lists.
 */
using System.Reactive.Disposables;
using DynamicData;
using ReactiveUI;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Primitives;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Pelberia.Editor.ViewModel.Abstract;
using LanvaLix.Assets;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    using Asset = LanvaLix.Assets.Asset;
    public class ImportMediaDialogViewModel : DialogViewModel
    {
        private readonly IScopeAccessProvider _scopeAccess;

        private readonly IDataProvider _dataProvider;

        private readonly IDispatcher _dispatcher;

        private readonly IHyperManagerService _assetLocator;

        private readonly ILocalStoragePathBuilderFactory _localStoragePathBuilderFactory;

        private readonly IEnumerable<string> _referencedAssets;

        private readonly IOnline _online;

        private readonly IOptionsProvider _optionsProvider;

        /// <summary>
        /// Receives a (repository info, view model) pair each time a subscribed repository entry
        /// raises Changed; the constructor's pipeline batches these pairs.
        /// </summary>
        private readonly Subject<(IAssetInfo, AssetInfoViewModel)> _refreshViewModelSubject = new Subject<(IAssetInfo, AssetInfoViewModel)>();

        private bool _isDisposed;

        /// <summary>
        /// Page 0 is MyAssets and page 1 is CloudAssets; any other value gives no selection and an
        /// empty SelectedItems.
        /// </summary>
        private int _selectedPage;

        public override string Title => "Videos";

        public ListViewModel<AssetInfoViewModel> MyAssets { get; }

        public ListViewModel<AssetInfoViewModel> CloudAssets { get; }

        public IFilterOptionsProvider FilterOptionsProvider { get; }

        public FilterViewModelCollection Filters { get; } = new FilterViewModelCollection();

        public int SelectedPage
        {
            get => _selectedPage;
            set => this.RaiseAndSetIfChanged(ref _selectedPage, value);
        }
        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, this reads as (page 0 and MyAssets selected) or
        /// (page 1 and CloudAssets selected). Being computed, it is re-raised only from the
        /// SelectedPage subscription.
        /// </summary>
        public bool HasSelection => SelectedPage == 0 && MyAssets.HasSelection || (SelectedPage == 1 && CloudAssets.HasSelection);

        public IEnumerable<AssetInfoViewModel> SelectedItems
        {
            get
            {
                if (SelectedPage == 0)
                {
                    // ToArray returns a snapshot, so later selection changes do not alter what the
                    // caller holds.
                    return MyAssets.SelectedItems.ToArray();
                }

                if (SelectedPage == 1)
                {
                    return CloudAssets.SelectedItems.ToArray();
                }

                return Enumerable.Empty<AssetInfoViewModel>();
            }
        }

        public bool IsSynergyCloudAllowed => _scopeAccess.SynergyCloud && _online.IsConnected;

        private EditorVideoQuality PreferredVideoQuality => _optionsProvider.Current.PlaybackOptions.VideoQuality;

        public ImportMediaDialogViewModel(
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker,
            ContextBroker contextBroker,
            DataBroker dataBroker,
            IScopeAccessProvider scopeAccess,
            IEnumerable<string> referencedAssets,
            IHyperManagerService assetLocator,
            ILocalStoragePathBuilderFactory localStoragePathBuilderFactory,
            IFilterOptionsProviderFactory filterOptionsProviderFactory)
            : base(infrastructureBroker, appBroker)
        {
            _scopeAccess = scopeAccess ?? throw new ArgumentNullException(nameof(scopeAccess));

            _dataProvider = dataBroker.DataProvider;

            _dispatcher = appBroker.Dispatcher;

            _assetLocator = assetLocator ?? throw new ArgumentNullException(nameof(assetLocator));

            _online = dataBroker.Online;

            _optionsProvider = contextBroker.OptionsProvider;

            _localStoragePathBuilderFactory = localStoragePathBuilderFactory ?? throw new ArgumentNullException(nameof(localStoragePathBuilderFactory));

            // A null list is treated as no referenced assets, so nothing is excluded.
            _referencedAssets = referencedAssets ?? Enumerable.Empty<string>();

            FilterOptionsProvider = filterOptionsProviderFactory.ForView(PresentationViewType.Gallery);

            MyAssets = new ListViewModel<AssetInfoViewModel>(infrastructureBroker.EventManager, _dispatcher);

            CloudAssets = new ListViewModel<AssetInfoViewModel>(infrastructureBroker.EventManager, _dispatcher);

            // Both lists sort descending, newest first, but by different dates: local by last
            // modification, cloud by creation.
            MyAssets.ItemsProxy.UpdateSorting(nameof(AssetInfoViewModel.LastModifiedDate), false);

            CloudAssets.ItemsProxy.UpdateSorting(nameof(AssetInfoViewModel.CreatedDate), false);

            // Selection changes on either list make AcceptCommand re-check CanAccept, which reads
            // HasSelection.
            MyAssets.SelectionChanged += () => this.InvalidateCommand(AcceptCommand);

            CloudAssets.SelectionChanged += () => this.InvalidateCommand(AcceptCommand);

            // WhenAnyValue also emits the current value on subscription, so HasSelection and the
            // command state are refreshed once at startup.
            this.WhenAnyValue(vm => vm.SelectedPage).Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(HasSelection));

                this.InvalidateCommand(AcceptCommand);

            }).DisposeWith(Disposables);

            // Only infos with a real LastModifiedDate pass; Buffer collects one-second windows and
            // empty windows are dropped. For example, three changes within one second become one
            // batch of three UpdateData calls on the main thread, and a view model that changed
            // twice is updated twice.
            _refreshViewModelSubject.Where(t => t.Item1.LastModifiedDate != default(DateTime)).Buffer(TimeSpan.FromSeconds(1))
                .Where(buffer => buffer.Any()).ObserveOn(RxApp.MainThreadScheduler).Subscribe(buffer =>
                {
                    foreach (var (assetInfo, vm) in buffer)
                    {
                        vm.UpdateData(assetInfo);
                    }
                }).DisposeWith(Disposables);

            // The delegate reads CloudAssets.ItemsProxy when asked, so filters apply to the cloud
            // page's current items.
            Filters.Reset(new DelegateItemsSource(() => CloudAssets.ItemsProxy));

            // Both loads run concurrently; neither task is awaited here.
            Task.Run(LoadMyAssets);

            Task.Run(LoadCloudAssets);
        }

        protected override bool CanAccept()
        {
            return HasSelection;
        }

        public async Task LoadMyAssets()
        {
            _dispatcher.BeginInvoke(() => MyAssets.IsLoading = true);

            var localAssets = await _assetLocator.RetrieveLocalAssetsAsync().ConfigureAwait(false);

            // The database is queried only when local assets exist; otherwise the indexed set is
            // empty.
            var assets = localAssets.Any() ? 
                await _dataProvider.Assets.GetAll(localAssets.ToArray(), includeUploadedOnly: true).ConfigureAwait(false) : 
                Enumerable.Empty<Asset>();

            // Each Select lambda starts an async task, and ToArray starts all of them before any
            // is awaited.
            var tIndexedItems = assets.Where(asset => !_referencedAssets.Contains(asset.AssetId)).ToList()
                .Select(async asset => {

                    var result = new AssetInfoViewModel(asset, "");

                    var lookup = new HyperAssetLookup { AssetID = asset.AssetId };

                    var info = _assetLocator.Repository.Get(lookup);

                    // A default DateTime means the repository has no real data for this asset, so
                    // the view model keeps the database values.
                    if (info.LastModifiedDate != default(DateTime)) result.UpdateData(info);

                    // A size of zero means the repository info did not supply one, so the local
                    // locator is asked.
                    if (result.SizeOnDisk == 0)
                    {
                        var map = await _assetLocator.LocalLocator.ResolveOneAsync(lookup).ConfigureAwait(false);

                        if (map.LocalPermanentValue.IsOriginalVideoPresent)
                        {
                            // When the original video is present, the size is set to the largest
                            // long rather than a measured value.
                            result.SizeOnDisk = long.MaxValue;
                        }
                        else
                        {
                            // Takes the larger of the two store sizes; for example, cache 200 and
                            // permanent 500 gives 500.
                            result.SizeOnDisk = Math.Max(map.LocalCacheValue.SizeOnDisk, map.LocalPermanentValue.SizeOnDisk);
                        }
                    }

                    if (info is ReactiveObject reactive)
                    {
                        // The subscription is added to Disposables so it ends with the dialog.
                        reactive.Changed.Subscribe(obj => _refreshViewModelSubject.OnNext((info, result))).DisposeWith(Disposables);
                    }

                    return result;
                }).ToArray();

            // Picks IDs found locally that are not referenced and got no database record; assets
            // is scanned once per ID.
            var assetsIndexedFromFileSystem = localAssets.Where(aId => !_referencedAssets.Contains(aId) && !assets.Any(a => a.AssetId == aId)).ToList()
                .Select(async aId => {

                var lookup = new HyperAssetLookup { AssetID = aId };

                // With no database record, the view model is built from the lookup alone.
                var result = new AssetInfoViewModel(lookup);

                var info = _assetLocator.Repository.Get(lookup);

                if (info.LastModifiedDate != default(DateTime)) result.UpdateData(info);

                if(result.SizeOnDisk == 0)
                {
                    var map = await _assetLocator.LocalLocator.ResolveOneAsync(lookup).ConfigureAwait(false);

                    // Unlike the database branch, there is no original-video check here; the
                    // larger store size is used directly.
                    result.SizeOnDisk = Math.Max(map.LocalCacheValue.SizeOnDisk, map.LocalPermanentValue.SizeOnDisk);
                }

                if (info is ReactiveObject reactive)
                {
                    reactive.Changed.Subscribe(obj => _refreshViewModelSubject.OnNext((info, result))).DisposeWith(Disposables);
                }

                return result;
            }).ToArray();

            var tAll = tIndexedItems.Concat(assetsIndexedFromFileSystem).ToArray();

            await Task.WhenAll(tAll);

            using (MyAssets.Items.SuspendNotifications())
            {
                // Sorted by LastModifiedDate descending and added with notifications suspended, so
                // the list reports the whole batch at once.
                tAll.OrderByDescending(vm => vm.Result.LastModifiedDate).ToList().ForEach(vm => MyAssets.Items.Add(vm.Result));
            }

            _dispatcher.BeginInvoke(() => MyAssets.IsLoading = false);
        }

        public async Task LoadCloudAssets()
        {
            _dispatcher.BeginInvoke(() => CloudAssets.IsLoading = true);

            var items = await _dataProvider.Assets.GetByCurrentUserTeam(includeUploadedOnly: true);

            // Only uploaded assets are kept, and referenced ones are excluded as on the local
            // page.
            var itemsUploaded = items.Where(asset => asset.Uploaded && !_referencedAssets.Contains(asset.AssetId)).ToList();

            // Create(true) and Create(false) yield two storage roots; the first root is checked
            // before the second.
            var synergyVideosPath = _localStoragePathBuilderFactory.Create(true).GetRootPath();

            var clientAppDataVideosPath = _localStoragePathBuilderFactory.Create(false).GetRootPath();

            var assetDownloader = new AssetDownloader(synergyVideosPath);

            var assetDownloader2 = new AssetDownloader(clientAppDataVideosPath);

            // The second root is checked only when the first gives an empty label. For example, 0
            // percent in the first and 100 in the second yields "Cached".
            async Task<AssetInfoViewModel> RetrieveViewModel(Asset i)
            {
                var info = string.Empty;

                var perc = await assetDownloader.GetLocalAssetPresencePercent(
                    null, i.AssetId, true, null, (int)PreferredVideoQuality.GetDownloadVideoQuality());

                info = MapPercToAvailability(perc.Item1);

                if (string.IsNullOrEmpty(info))
                {
                    var perc2 = await assetDownloader2.GetLocalAssetPresencePercent(
                        null, i.AssetId, true, null, (int)PreferredVideoQuality.GetDownloadVideoQuality());

                    info = MapPercToAvailability(perc2.Item1);
                }

                return new AssetInfoViewModel(i, info);

            }

            // All presence checks run concurrently, and the results keep the order of
            // itemsUploaded.
            var viewModels = await Task.Run(async () =>
            {
                var tAll = itemsUploaded.Select(RetrieveViewModel).ToList();

                await Task.WhenAll(tAll);

                return tAll.Select(t => t.Result).ToList();
            }).ConfigureAwait(false);

            viewModels = viewModels.OrderByDescending(x => x.CreatedDate).ToList();

            // Items are added and the loading flag cleared in one dispatcher callback, so the list
            // never shows as loaded while still empty.
            _dispatcher.BeginInvoke(() =>
            {
                using (CloudAssets.Items.SuspendNotifications())
                {
                    viewModels.ForEach(vm => CloudAssets.Items.Add(vm));
                }

                CloudAssets.IsLoading = false;
            });
        }

        /// <summary>
        /// Maps a presence percentage to a label: near 100 gives "Cached", any other positive value
        /// "Partial", and zero or below an empty string.
        /// </summary>
        private static string MapPercToAvailability(double perc)
        {
            var info = string.Empty;

            if (perc.NearEquals(100))
            {
                info = "Cached";
            }
            else if (perc > 0)
            {
                info = "Partial";
            }

            return info;
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeat calls release resources only once, while base.Dispose still
            // runs on every call.
            if (!_isDisposed)
            {
                if (disposing)
                {
                    _refreshViewModelSubject?.Dispose();

                    MyAssets?.Dispose();

                    CloudAssets?.Dispose();
                }

                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

    }

}
