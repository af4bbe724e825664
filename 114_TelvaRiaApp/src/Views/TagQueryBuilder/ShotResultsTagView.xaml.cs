/*
 * Code-behind that loads the shot results tag view's XAML layout when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class ShotResultsTagView : UserControl
{
    public ShotResultsTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
