/*
 * Refits the opponent team name column whenever the grid's collection view changes. It hooks the
 * CollectionChanged event of each new ItemsSource and resets that column's width.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using TelvaRia.Core.ViewModels.Filters.Games;
using Pelberia.Views;
using System;
using System.Collections.Specialized;
using System.Linq;

namespace TelvaRia.App.Views.Filters;

public partial class GamesFilterView : NavigationViewBase<GamesFilterViewModel>
{
    private readonly DataGrid _dataGrid;
    private readonly DataGridColumn _teamNameColumn;

    public GamesFilterView()
    {
        InitializeComponent();

        _dataGrid = this.Find<DataGrid>("GamesGrid");

        // ItemsSource emits its current value on subscription, so the initial collection is hooked too.
        _dataGrid
            .WhenAnyValue(p => p.ItemsSource)
            .Subscribe(_ => AttachCollectionChanged(_dataGrid));

        // First throws if no column has this sort path.
        _teamNameColumn = _dataGrid.Columns.First(c => c.SortMemberPath == "Model.OpponentTeam.FullName");
    }

    private void CollectionView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Resetting to SizeToCells makes the column refit to the current cells after each change.
        _teamNameColumn.Width = new DataGridLength(0, DataGridLengthUnitType.SizeToCells);
    }

    private void AttachCollectionChanged(DataGrid dataGrid)
    {
        if (dataGrid.ItemsSource is DataGridCollectionView dataGridCollection)
        {
            // Removing first keeps a repeated emission for the same collection from adding the
            // handler twice; other source types are ignored.
            dataGridCollection.CollectionChanged -= CollectionView_CollectionChanged;
            dataGridCollection.CollectionChanged += CollectionView_CollectionChanged;
        }
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
