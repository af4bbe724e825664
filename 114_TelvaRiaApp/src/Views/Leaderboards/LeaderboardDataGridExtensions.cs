/*
 * Adds an attached property to a DataGrid that chooses whether columns sort on per-game or total
 * values. When the property changes, the handler rewrites each column's sort member path by
 * appending a suffix to its base path. If the grid's items come from a DataGridCollectionView that
 * already has sorting applied, the handler then re-applies the sort descriptions for the returned
 * columns, so the active sort follows the new path.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using TelvaRia.App.Extensions;
using TelvaRia.Core.ViewModels.Leaderboards;
using System;
using System.Reactive.Linq;

namespace TelvaRia.App.Views.Leaderboards
{
    public class LeaderboardDataGridExtensions : AvaloniaObject
    {
        public static readonly AttachedProperty<PossessionOptions> DisplayOptionProperty
            = AvaloniaProperty.RegisterAttached<LeaderboardDataGridExtensions, DataGrid, PossessionOptions>("DisplayOption");

        static LeaderboardDataGridExtensions()
        {
            // The subscription is made once in the static constructor, so it handles changes on
            // every DataGrid the property is set on.
            DisplayOptionProperty.Changed.Subscribe(v => OnDisplayOptionPropertyChanged(v));
        }

        public static PossessionOptions GetDisplayOption(DataGrid obj)
        {
            return obj.GetValue(DisplayOptionProperty);
        }

        public static void SetDisplayOption(DataGrid obj, PossessionOptions value)
        {
            obj.SetValue(DisplayOptionProperty, value);
        }

        private static void OnDisplayOptionPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            var grid = (DataGrid)args.Sender;
            var displayOption = (PossessionOptions)args.NewValue;
            // This is a direct cast, so an ItemsSource of another type fails here. A null
            // ItemsSource passes the cast and only skips the re-sort below.
            var dataGridCollectionView = (Avalonia.Collections.DataGridCollectionView)grid.ItemsSource;
            var colums = grid.UpdateSortMemberPaths(basePath => BuildSortMemberPath(displayOption, basePath));
            if (dataGridCollectionView != null && dataGridCollectionView.IsSortingApplied())
                dataGridCollectionView.UpdateSortDescriptions(colums);
        }

        private static string BuildSortMemberPath(PossessionOptions displayOption, string baseSortMemberPath)
        {
            // For example, the base path "Points" becomes "Points.PerGame" for PerGamePossessions
            // and "Points.Total" for any other option.
            return displayOption == PossessionOptions.PerGamePossessions
                         ? baseSortMemberPath + ".PerGame"
                         : baseSortMemberPath + ".Total";
        }
    }
}
