using Avalonia.Controls;

namespace Pelberia.Editor.View.Controls
{
    public partial class SearchPanelFilterManageMenu : UserControl
    {
        public SearchPanelFilterManageMenu()
        {
            // Loads the XAML; its compiled bindings expect a SearchPanelViewModel DataContext.
            InitializeComponent(true);
        }
    }
}
