using Avalonia.Controls;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    public partial class PresetStyle : UserControl
    {
        public PresetStyle()
        {
            // Loads the markup, whose compiled bindings expect a VariantsViewModel DataContext.
            InitializeComponent();
        }
    }
}
