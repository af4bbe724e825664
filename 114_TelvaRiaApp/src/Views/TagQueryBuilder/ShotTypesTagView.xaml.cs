/*
 * Code-behind that loads the shot types tag view's XAML layout when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class ShotTypesTagView : UserControl
{
    public ShotTypesTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
