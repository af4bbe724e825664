/*
 * Print view for tag reports, typed to PrintTagReportsViewModel, whose layout is loaded from its
 * XAML markup.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Printing;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class PrintTagReportsView : NavigationViewBase<PrintTagReportsViewModel>
{
    public PrintTagReportsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
