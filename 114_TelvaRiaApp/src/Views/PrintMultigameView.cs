/*
 * Print view for a multigame report, typed to PrintMultigameViewModel, whose layout is loaded from
 * its XAML markup.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class PrintMultigameView : NavigationViewBase<PrintMultigameViewModel>
{
    public PrintMultigameView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
