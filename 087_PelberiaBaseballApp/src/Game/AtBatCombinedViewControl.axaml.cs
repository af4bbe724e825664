using Avalonia.Controls;

namespace Pelberia.Baseball.App.Game
{
    public partial class AtBatCombinedViewControl : UserControl
    {
        public AtBatCombinedViewControl()
        {
            // Builds the ListBox from the paired .axaml; without it the control shows nothing.
            InitializeComponent();
        }
    }
}
