/*
 * Code-behind for a user control whose constructor builds its visual tree from the paired XAML.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Client.Controls.Tagging.ViewModels;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    public partial class Links : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public Links()
        {
            // This runs first so the controls defined in XAML exist before anything uses them.
            InitializeComponent();
        }
    }
}
