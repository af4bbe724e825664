/*
 * Code-behind for the period time tag view; construction loads the XAML layout and nothing else.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class PeriodTimeTagView : UserControl
{
    public PeriodTimeTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
