/*
 * Grid whose layout comes entirely from its XAML, loaded at construction, with no added behavior.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Printing
{
    public class PageHeader : Grid
    {
        public PageHeader()
        {
            this.InitializeComponent();
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
