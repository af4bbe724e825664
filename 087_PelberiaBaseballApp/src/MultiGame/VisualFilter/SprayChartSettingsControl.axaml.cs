/*
 * Code-behind for a spray chart settings panel; its constructor only loads the paired XAML markup
 * through the Avalonia XAML loader.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.MultiGame.VisualFilter
{
    public sealed partial class SprayChartSettingsControl : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public SprayChartSettingsControl()
        {
            InitializeComponent();
        }
  }
}
