/*
 * A StackPanel that builds its child content from its matching XAML markup when constructed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Printing.Multigame;

public class FilteringSummaryPage : StackPanel
{
    public FilteringSummaryPage()
    {
        this.InitializeComponent();
    }
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
