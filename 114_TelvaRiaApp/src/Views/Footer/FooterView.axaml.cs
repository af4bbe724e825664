/*
 * Footer user control; its constructor only loads the XAML markup through AvaloniaXamlLoader.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Footer
{
    public class FooterView : UserControl
    {
        public FooterView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
