/*
 * Loads this lineup view's XAML markup, then passes the base class the control name
 * "LineupDataGridControl".
 */
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Shared
{
    public class LineupDataGrid : PlayersUserControl
    {
        public LineupDataGrid()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            #pragma warning disable CS0618
            InitializeComponent("LineupDataGridControl");
            #pragma warning restore CS0618            
        }
    }
}
