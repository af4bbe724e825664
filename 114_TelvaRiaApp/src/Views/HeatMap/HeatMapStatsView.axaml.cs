/*
 * Shows heat-map statistics in two grids, a player-style grid and a shots grid, with one visible
 * at a time according to the view model's ViewType. On the first MGViewModel DataContext, Init
 * subscribes to five view-model collections and rebuilds a collection-view wrapper for each. It
 * then runs updateView, which refreshes the wrapper for the current ViewType, binds it to the
 * matching grid, toggles columns and numbers the rows. Each grid's column order is exposed through
 * a bindable property.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.App.Extensions;
using TelvaRia.App.Services.DataGrid;
using TelvaRia.Core.ViewModels.HeatMap;
using TelvaRia.Model.Services.DataGrid;
using Pelberia.HeatMap.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;

namespace TelvaRia.App.Views.HeatMap
{
    public class HeatMapStatsView : UserControl
    {
        private readonly DataGrid _playersDataGrid;
        private readonly DataGrid _shotsDataGrid;

        private MGViewModel _viewModel;
        private IDisposable _dataContextSubscriptions;
        private IReadOnlyCollection<string> _playersOrderedColumnKeys;
        private IReadOnlyCollection<string> _shotsOrderedColumnKeys;

        /// <summary>
        /// Column keys passed to the custom sorting of the players, play-types and defenders views;
        /// the shot views do not use them.
        /// </summary>
        private readonly IReadOnlyCollection<string> _playersInversedColumns = new[]
        {
            "FGmiss",
            "FGmiss2",
            "FGmiss3",
            "BLKP"
        };


        /// <summary>
        /// Two-way by default, so a binding can both supply and receive the players grid column
        /// order through the SetAndRaise setter.
        /// </summary>
        public static readonly DirectProperty<HeatMapStatsView, IReadOnlyCollection<string>> PlayersOrderedColumnKeysProperty =
            AvaloniaProperty.RegisterDirect<HeatMapStatsView, IReadOnlyCollection<string>>(
                nameof(PlayersOrderedColumnKeys),
                c => c.PlayersOrderedColumnKeys,
                (c, v) => c.PlayersOrderedColumnKeys = v,
                unsetValue: null,
                defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public static readonly DirectProperty<HeatMapStatsView, IReadOnlyCollection<string>> ShotsOrderedColumnKeysProperty =
            AvaloniaProperty.RegisterDirect<HeatMapStatsView, IReadOnlyCollection<string>>(
                nameof(ShotsOrderedColumnKeys),
                c => c.ShotsOrderedColumnKeys,
                (c, v) => c.ShotsOrderedColumnKeys = v,
                unsetValue: null,
                defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public HeatMapStatsView()
        {
            InitializeComponent();

            // Get throws if the named grid is missing, so both names must match the XAML.
            _playersDataGrid = this.Get<DataGrid>("playersDataGrid");
            _shotsDataGrid = this.Get<DataGrid>("shotsDataGrid");

            // Links each column-order property to its grid through the SetupColumnsOrderInfoSync
            // extension.
            this.SetupColumnsOrderInfoSync(PlayersOrderedColumnKeysProperty, _playersDataGrid);
            this.SetupColumnsOrderInfoSync(ShotsOrderedColumnKeysProperty, _shotsDataGrid);

            // Take(1) means Init runs once, for the first non-null MGViewModel DataContext; later
            // DataContext changes are ignored.
            this.GetObservable(DataContextProperty)
                .Where(v => v != null)
                .OfType<MGViewModel>()
                .Take(1)
                .Subscribe(v => Init(v));
        }

        public IReadOnlyCollection<string> PlayersOrderedColumnKeys
        {
            get => _playersOrderedColumnKeys;
            set => SetAndRaise(PlayersOrderedColumnKeysProperty, ref _playersOrderedColumnKeys, value);
        }

        public IReadOnlyCollection<string> ShotsOrderedColumnKeys
        {
            get => _shotsOrderedColumnKeys;
            set => SetAndRaise(ShotsOrderedColumnKeysProperty, ref _shotsOrderedColumnKeys, value);
        }

        /// <summary>
        /// Wrappers replaced by SetupCollectionViewsSync whenever the matching view-model
        /// collection changes; they raise no change notification.
        /// </summary>
        public IDataCollectionViewWrapper PlayersView { get; private set; }
        public IDataCollectionViewWrapper DefendersView { get; private set; }
        public IDataCollectionViewWrapper PlayTypesView { get; private set; }

        public IDataCollectionViewWrapper ShotsView { get; private set; }

        public IDataCollectionViewWrapper SelectedShotsView { get; private set; }

        private void Init(MGViewModel viewModel)
        {
            _viewModel = viewModel;


            _dataContextSubscriptions?.Dispose();
            // Must come before updateView, because WhenAnyValue emits the current value on
            // subscribe, so every wrapper exists when updateView reads it.
            _dataContextSubscriptions = SetupCollectionViewsSync();

            // Picked by index in the Columns collection, so reordering the columns in the markup
            // changes which ones get toggled.
            var teamColumn = _playersDataGrid.Columns[2];
            var possColumn = _playersDataGrid.Columns[3];

            // Refreshes the wrapper for the given view type, binds it to the right grid, shows
            // that grid and hides the other, sets the optional columns and renumbers the rows.
            Action<MGViewType> updateView = viewType =>
            {
                bool byPlayer = false, showPoss = false;
                bool playersGrid;
                switch (viewType)
                {
                    case MGViewType.Players:
                        playersGrid = true;
                        PlayersView.Refresh();
                        _playersDataGrid.ItemsSource = PlayersView.Items;
                        // The team column rule flips between views: with Offensive true it is
                        // shown for Defenders but hidden for Players.
                        byPlayer = !_viewModel.Offensive;

                        break;
                    case MGViewType.Defenders:
                        playersGrid = true;
                        DefendersView.Refresh();
                        _playersDataGrid.ItemsSource = DefendersView.Items;
                        byPlayer = _viewModel.Offensive;
                        // The possession column is shown only for defenders; play types hide both
                        // optional columns.
                        showPoss = true;
                        break;
                    case MGViewType.PlayTypes:
                        playersGrid = true;
                        PlayTypesView.Refresh();
                        _playersDataGrid.ItemsSource = PlayTypesView.Items;
                        break;
                    case MGViewType.SelectedShots:
                        playersGrid = false;
                        SelectedShotsView.Refresh();
                        _shotsDataGrid.ItemsSource = SelectedShotsView.Items;
                        break;
                    case MGViewType.Shots:
                        playersGrid = false;
                        ShotsView.Refresh();
                        _shotsDataGrid.ItemsSource = ShotsView.Items;
                        break;
                    default:
                        // An unrecognized view type leaves both grids and their sources unchanged.
                        return;
                }

                _playersDataGrid.IsVisible = playersGrid;
                _shotsDataGrid.IsVisible = !playersGrid;

                if (playersGrid)
                {
                    teamColumn.IsVisible = byPlayer;
                    possColumn.IsVisible = showPoss;
                    // Numbers rows 1, 2, 3 and so on in the order the freshly refreshed Items
                    // enumerate.
                    AssignOrderNo(_playersDataGrid.ItemsSource);
                }
                if (!playersGrid)
                {
                    AssignOrderNo(_shotsDataGrid.ItemsSource);
                }
            };

            _viewModel.WhenAnyValue(v => v.ViewType).Subscribe(updateView);

            updateView(_viewModel.ViewType);

            // Gives the view model a callback that reruns updateView for whatever ViewType is
            // current when it is called.
            _viewModel.SetUpdateFiltersCallback(() => updateView(_viewModel.ViewType));
        }

        private IDisposable SetupCollectionViewsSync()
        {
            var composite = new CompositeDisposable();

            // Replacing a wrapper does not change a grid's ItemsSource; the new one is shown only
            // the next time updateView runs.
            var playersViewSubscription = _viewModel.WhenAnyValue(vm => vm.ViewTypePlayers).Subscribe(collection =>
            {
                PlayersView = new DataCollectionViewBuilder().WithVisibleAndFgaOrderedConstraints()
                    .BuildWrappedWithCustomSorting(collection.CastFor(MGViewType.Players), _playersInversedColumns);
            });


            var playTypesSubscription = _viewModel.WhenAnyValue(vm => vm.ViewTypePlayTypes).Subscribe(collection =>
            {
                PlayTypesView = new DataCollectionViewBuilder().WithVisibleAndFgaOrderedConstraints()
                    .BuildWrappedWithCustomSorting(collection.CastFor(MGViewType.PlayTypes), _playersInversedColumns);
            });

            var defendersSubscription = _viewModel.WhenAnyValue(vm => vm.ViewTypeDefenders).Subscribe(collection =>
            {
                // Defenders are ordered by shot count instead of FGA.
                DefendersView = new DataCollectionViewBuilder().WithVisibleAndShotsCountOrderedConstraints()
                    .BuildWrappedWithCustomSorting(collection.CastFor(MGViewType.Defenders), _playersInversedColumns);
            });


            var shotListSubscription = _viewModel.WhenAnyValue(vm => vm.ViewTypeShotList).Subscribe(collection =>
            {
                // Shot lists are only filtered by visibility, with no custom sorting.
                ShotsView = new DataCollectionViewBuilder().WithVisibleFilter()
                    .BuildWrapped(collection);
            });


            var selectedShotListSubscription = _viewModel.WhenAnyValue(vm => vm.ViewTypeSelectedShotList).Subscribe(collection =>
            {
                SelectedShotsView = new DataCollectionViewBuilder().WithVisibleFilter()
                    .BuildWrapped(collection);
            });

            composite.Add(playersViewSubscription);
            composite.Add(playTypesSubscription);
            composite.Add(defendersSubscription);
            composite.Add(shotListSubscription);
            composite.Add(selectedShotListSubscription);

            return composite;
        }

        /// <summary>
        /// Writes 1-based positions into each item's Order, so three items get 1, 2 and 3; every
        /// item must be an MGStatInfo or the foreach cast throws.
        /// </summary>
        public static void AssignOrderNo(IEnumerable items)
        {
            var orderNo = 1;

            foreach (MGStatInfo item in items)
            {
                item.Order = orderNo++;
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
