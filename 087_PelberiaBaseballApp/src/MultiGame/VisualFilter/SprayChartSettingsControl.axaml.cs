using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.UIModel.Graphing.MultiGame;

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
