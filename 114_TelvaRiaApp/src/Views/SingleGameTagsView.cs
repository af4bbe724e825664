/*
 * Single game tags view for SingleGameTagsViewModel; the constructor loads its content from XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class SingleGameTagsView : NavigationViewBase<SingleGameTagsViewModel>
{
    public SingleGameTagsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
