/*
 * Loads this filter view's XAML markup, then passes the base class the control name
 * "PlayersBasedDataGridControl".
 */
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Shared
{
    public class PlayersBasedFilterView : PlayersUserControl
    {
        public PlayersBasedFilterView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            #pragma warning disable CS0618
            InitializeComponent("PlayersBasedDataGridControl");
            #pragma warning restore CS0618            
        }
    }
}
