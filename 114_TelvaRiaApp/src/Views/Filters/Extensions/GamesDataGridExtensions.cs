/*
 * Adds two attached properties to a DataGrid, a games view option and a defensive flag, and
 * rewrites the grid's column sort paths whenever either one changes. A static constructor
 * subscribes one handler to both change streams. The handler reads both current values, maps each
 * base sort path through BuildSortMemberPath, and reapplies the saved sort descriptions to the
 * collection view if it is already sorted.
 */
namespace TelvaRia.App.Views.Filters.Extensions
{
    using System;
    using Avalonia;
    using Avalonia.Collections;
    using Avalonia.Controls;
    using TelvaRia.App.Extensions;
    using TelvaRia.Core.ViewModels.Filters.Games;

    public class GamesDataGridExtensions : AvaloniaObject
    {
        public static readonly AttachedProperty<GamesViewOption> ViewOptionProperty =
            AvaloniaProperty.RegisterAttached<GamesDataGridExtensions, DataGrid, GamesViewOption>("ViewOption");

        public static readonly AttachedProperty<bool> DefensiveProperty =
            AvaloniaProperty.RegisterAttached<GamesDataGridExtensions, DataGrid, bool>("Defensive");

        static GamesDataGridExtensions()
        {
            // Registered once for the type, so this one handler serves every DataGrid carrying
            // either property.
            ViewOptionProperty.Changed.Subscribe(UpdateSortDescriptionsOnPropertyChanged);
            DefensiveProperty.Changed.Subscribe(UpdateSortDescriptionsOnPropertyChanged);
        }

        public static GamesViewOption GetViewOption(DataGrid obj)
        {
            return obj.GetValue(ViewOptionProperty);
        }

        public static void SetViewOption(DataGrid obj, GamesViewOption value)
        {
            obj.SetValue(ViewOptionProperty, value);
        }

        public static bool GetDefensive(DataGrid obj)
        {
            return obj.GetValue(DefensiveProperty);
        }

        public static void SetDefensive(DataGrid obj, bool value)
        {
            obj.SetValue(DefensiveProperty, value);
        }

        private static void UpdateSortDescriptionsOnPropertyChanged(AvaloniaPropertyChangedEventArgs args)
        {
            var dataGrid = (DataGrid)args.Sender;
            // The casts expect a DataGrid sender and an ItemsSource that is a
            // DataGridCollectionView or null; any other type throws here.
            var dataGridCollectionView = (DataGridCollectionView)dataGrid.ItemsSource;
            var viewOption = GetViewOption(dataGrid);
            var defensive = GetDefensive(dataGrid);

            var sortDescriptionsToRestore = dataGrid.UpdateSortMemberPaths(basePath => BuildSortMemberPath(viewOption, basePath, defensive));

            // Sort descriptions are only restored when the view already has sorting, so an
            // unsorted grid stays unsorted.
            if (dataGridCollectionView != null && dataGridCollectionView.IsSortingApplied())
            {
                dataGridCollectionView.UpdateSortDescriptions(sortDescriptionsToRestore);
            }
        }

        private static string BuildSortMemberPath(GamesViewOption viewOption, string baseSortMemberPath, bool defensive)
        {
            switch (viewOption)
            {
                case GamesViewOption.PointDifferential:
                    // Every occurrence of TeamPlaceholder becomes Margin, whatever the defensive
                    // flag says.
                    return baseSortMemberPath.Replace("TeamPlaceholder", "Margin");

                case GamesViewOption.PointsScored:
                case GamesViewOption.PointsAllowed:
                case GamesViewOption.TotalPoints:
                    // All three options share one path shape; only the defensive flag decides
                    // which team total the column sorts by.
                    return baseSortMemberPath.Replace("TeamPlaceholder", defensive ? "OpponentTeamTotal" : "TargetTeamTotal");
            }

            // Any other view option gives null as the sort member path.
            return null;
        }
    }
}
