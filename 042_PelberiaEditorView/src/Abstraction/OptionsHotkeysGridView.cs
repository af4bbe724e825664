/*
 * Groups the hotkeys grid's rows by each action's HotkeySection value. The grouping is set up
 * again each time a collection view is assigned, because the grouping is stored on the view and
 * not on the grid.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.Templates;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Services.Sports;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Model.Playlist;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;
using Pelberia.Themes.Avalonia.Controls;
using Pelberia.Editor.ViewModel.Playlist;

namespace Pelberia.Editor.View.Abstraction
{
    public class OptionsHotkeysGridView : GridView
    {
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == CollectionViewProperty)
            {
                UpdateGrouping();
            }
        }

        private void UpdateGrouping()
        {
            // Views of any other type are left exactly as they are, with no grouping added.
            if (CollectionView is not DataGridCollectionView collectionView)
            {
                return;
            }

            // Clearing first means repeated assignments never stack up grouping levels, so the
            // view always ends with a single grouping by section.
            collectionView.GroupDescriptions.Clear();
            collectionView.GroupDescriptions.Add(new DataGridPathGroupDescription(nameof(Pelberia.Editor.Model.Configuration.AppAction.HotkeySection)));
        }
    }
}
