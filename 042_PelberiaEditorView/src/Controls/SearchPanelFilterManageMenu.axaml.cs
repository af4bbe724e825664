using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Controls
{
    public partial class SearchPanelFilterManageMenu : UserControl
    {
        private void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);
        }

        public SearchPanelFilterManageMenu()
        {
            // Loads the XAML; its compiled bindings expect a SearchPanelFilterManageViewModel DataContext.
            InitializeComponent(true);
        }
    }
}
