/*
 * Code-behind that builds the games tag view by loading its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class GamesTagView : UserControl
{
    public GamesTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
