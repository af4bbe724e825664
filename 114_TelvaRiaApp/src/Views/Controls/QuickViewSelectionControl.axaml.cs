/*
 * User control whose constructor only loads its XAML markup through AvaloniaXamlLoader and adds no
 * behavior of its own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Controls;

namespace TelvaRia.App.Views.Controls
{
    public class QuickViewSelectionControl : UserControl
    {
        public QuickViewSelectionControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
