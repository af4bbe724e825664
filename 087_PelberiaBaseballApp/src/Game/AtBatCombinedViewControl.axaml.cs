/*
 * Code-behind for an Avalonia user control that builds its content from the matching XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App.Game
{
    public partial class AtBatCombinedViewControl : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public AtBatCombinedViewControl()
        {
            // Children declared in the XAML exist only after this load runs.
            InitializeComponent();
        }
    }
}
