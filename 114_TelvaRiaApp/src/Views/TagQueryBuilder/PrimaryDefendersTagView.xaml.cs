/*
 * Code-behind that constructs the primary defenders tag view by loading its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class PrimaryDefendersTagView : UserControl
{
    public PrimaryDefendersTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
