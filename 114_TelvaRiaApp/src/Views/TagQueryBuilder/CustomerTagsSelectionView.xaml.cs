/*
 * Code-behind for the customer tags selection view; its constructor only loads the XAML layout,
 * and no events are wired here.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Tags;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class CustomerTagsSelectionView : UserControl
{
    public CustomerTagsSelectionView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
