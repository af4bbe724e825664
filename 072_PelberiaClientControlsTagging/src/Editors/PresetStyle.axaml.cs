/*
 * Avalonia user control whose constructor populates itself from its paired XAML markup through
 * AvaloniaXamlLoader.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    public partial class PresetStyle : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public PresetStyle()
        {
            // Children declared in the markup exist only after this load runs.
            InitializeComponent();
        }
    }
}
