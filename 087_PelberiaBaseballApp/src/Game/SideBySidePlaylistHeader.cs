using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Video;

namespace Pelberia.Baseball.App.Game
{
    /// <summary>
    /// The name line over one playlist of the side-by-side view: the playlist name, which a double
    /// click turns into a text box to rename it (Enter saves, Escape cancels). It takes the view's
    /// SideBySideVideoViewModel as its data context.
    /// </summary>
    public sealed class SideBySidePlaylistHeader : UserControl
    {
        /// <summary>
        /// Binds the header to the left or the right playlist.
        /// </summary>
        public void Init(SideBySidePlayerIndex index)
        {
            var side = index == SideBySidePlayerIndex.Left ? "Left" : "Right";

            var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new global::Avalonia.Thickness(4, 2) };
            name.Bind(TextBlock.TextProperty, new Binding(side + "PlaylistName"));
            name.Bind(IsVisibleProperty, new Binding("!Is" + side + "InRenameMode"));
            name.DoubleTapped += (_, _) => (DataContext as SideBySideVideoViewModel)?.EditingPlayListNameCommand.Execute(index);

            var edit = new TextBox();
            edit.Bind(TextBox.TextProperty, new Binding(side + "PlaylistText") { Mode = BindingMode.TwoWay });
            edit.Bind(IsVisibleProperty, new Binding("Is" + side + "InRenameMode"));
            edit.KeyDown += (_, e) =>
            {
                if (DataContext is not SideBySideVideoViewModel viewModel)
                {
                    return;
                }

                if (e.Key == Key.Enter)
                {
                    viewModel.SavePlayListNameCommand.Execute(index);
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    viewModel.CancelEditPlayListNameCommand.Execute(null);
                    e.Handled = true;
                }
            };

            Content = new Panel { Children = { name, edit } };
        }
    }
}
