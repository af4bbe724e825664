using Avalonia.Controls;

namespace TelvaRia.App.Views.Shared
{
    /// <summary>
    /// The base of the players grids: after a view has loaded its XAML, it names its grid here,
    /// and the base keeps that grid for the view.
    /// </summary>
    public class PlayersUserControl : UserControl
    {
        protected DataGrid? DataGrid { get; private set; }

        protected void InitializeComponent(string dataGridName)
        {
            DataGrid = this.FindControl<DataGrid>(dataGridName);
        }
    }
}
