/*
 * Code-behind for the out-of-bounds types tag view; its constructor only loads the XAML layout,
 * and no handlers are attached.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class OutOfBoundsTypesTagView : UserControl
{
    public OutOfBoundsTypesTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
