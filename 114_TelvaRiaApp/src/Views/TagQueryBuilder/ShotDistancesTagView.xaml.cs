/*
 * Code-behind that loads the shot distances tag view's XAML layout when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class ShotDistancesTagView : UserControl
{
    public ShotDistancesTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
