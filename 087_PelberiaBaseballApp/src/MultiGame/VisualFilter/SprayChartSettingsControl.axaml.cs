using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.MultiGame.VisualFilter
{
    public sealed partial class SprayChartSettingsControl : UserControl
    {
        public SprayChartSettingsControl()
        {
            // Builds the single colour dot bound to the DataContext's Color.
            InitializeComponent();
        }
  }
}
