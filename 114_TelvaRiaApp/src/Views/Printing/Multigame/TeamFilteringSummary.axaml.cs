/*
 * StackPanel whose content comes entirely from its XAML, loaded at construction; the class adds no
 * behavior of its own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Printing.Multigame
{
    public class TeamFilteringSummary : StackPanel
    {
        public TeamFilteringSummary()
        {
            this.InitializeComponent();
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
