/*
 * Loads this grid's XAML, then passes the base class "PlayersDataGridControl".
 */
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Shared
{
    public class PlayersDataGrid : PlayersUserControl
    {
        public PlayersDataGrid()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            #pragma warning disable CS0618
            InitializeComponent("PlayersDataGridControl");
            #pragma warning restore CS0618
        }
    }
}
