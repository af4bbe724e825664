/*
 * Code-behind for an Avalonia user control whose constructor builds its content by loading the
 * control's XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.MultiGame
{
    public partial class FilterSummaryButtonControl : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public FilterSummaryButtonControl()
        {
            InitializeComponent();
        }
    }
}
