/*
 * Code-behind for a pitch chart settings panel; its constructor only loads the paired XAML markup
 * through the Avalonia XAML loader.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.MultiGame.VisualFilter
    {
    public sealed partial class PitchChartSettingsControl : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public PitchChartSettingsControl()
        {
            InitializeComponent();
        }
    }
}
