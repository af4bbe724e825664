using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels
{
    public partial class PlaylistPanel : PanelBase<PlaylistPanelViewModel, CustomerClipRowBaseViewModel>, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlaylistPanel"/> class.
        /// </summary>
        public PlaylistPanel()
        {
            // Builds the grid, its column templates and styles from the matching markup; without
            // it the panel renders empty.
            AvaloniaXamlLoader.Load(this);
        }
    }
}
