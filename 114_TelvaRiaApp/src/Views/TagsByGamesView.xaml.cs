/*
 * Code-behind for a NavigationViewBase typed with TagsByGamesViewModel; its constructor only loads
 * the XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class TagsByGamesView : NavigationViewBase<TagsByGamesViewModel>
{
    public TagsByGamesView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
