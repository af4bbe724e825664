/*
 * A Grid whose whole contents are loaded from its companion AXAML markup in the constructor.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TelvaRia.Controls.HeatMap.Courts.Basketball
{
    public partial class CWCourt : Grid
    {
        public CWCourt()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
