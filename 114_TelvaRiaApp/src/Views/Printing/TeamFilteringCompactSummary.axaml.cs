/*
 * StackPanel whose content comes entirely from its XAML, loaded at construction; the class adds no
 * behavior of its own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Printing
{
    public class TeamFilteringCompactSummary : StackPanel
    {
        public TeamFilteringCompactSummary()
        {
            this.InitializeComponent();
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
