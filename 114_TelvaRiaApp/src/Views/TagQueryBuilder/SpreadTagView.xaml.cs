/*
 * Code-behind for the spread tag view; its constructor only loads the XAML layout, and no events
 * or properties are added.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class SpreadTagView : UserControl
{
    public SpreadTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
