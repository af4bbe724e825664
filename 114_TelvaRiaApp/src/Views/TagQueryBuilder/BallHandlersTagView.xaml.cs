/*
 * Code-behind that loads this view's XAML layout on construction and holds no other logic.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class BallHandlersTagView : UserControl
{
    public BallHandlersTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
