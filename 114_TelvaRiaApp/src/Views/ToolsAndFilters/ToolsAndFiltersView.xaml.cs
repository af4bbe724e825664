/*
 * Loads the layout and finds the menu named ActionsMenu, which the XAML must contain.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.Controls;
using TelvaRia.Core.ViewModels.ToolsAndFilters;
using Pelberia.Views;

namespace TelvaRia.App.Views.ToolsAndFilters;

public class ToolsAndFiltersView : UserControl
{
    public ToolsAndFiltersView()
    {
        InitializeComponent();
        var actionsMenu = this.FindControl<Menu>("ActionsMenu");
        // Setting SelectedItem back to null after each selection change keeps the menu from
        // holding a chosen item.
        actionsMenu.SelectionChanged += (s, e) => actionsMenu.SelectedItem = null;
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
