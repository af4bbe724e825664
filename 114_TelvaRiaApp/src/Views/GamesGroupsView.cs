/*
 * Games groups view typed to GamesGroupsViewModel, whose content is loaded from its XAML markup in
 * the constructor.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels;
using Pelberia.Controls;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class GamesGroupsView : NavigationViewBase<GamesGroupsViewModel>
{
    /// <summary>
    /// Each use of this template builds a new 16 by 16 IconHolder set to the ArrowRight icon, so no
    /// control instance is shared between uses.
    /// </summary>
    private static readonly FuncTemplate<Control> ArrowIconTemplate = new FuncTemplate<Control>(() => new IconHolder
    {
        IconType = "ArrowRight",
        Width = 16,
        Height = 16
    });

    public GamesGroupsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
