using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;

namespace Pelberia.Editor.View.Panels;

/// <summary>
/// The Set tags item of a tagging canvas shape's menu: a user tag typed here is checked on the
/// shapes, and each tag category's submenu lists its tags to check.
/// </summary>
public class TaggingCanvasTagsContextMenuItemView : UserControl, IViewOfMenuItemWithCustomView
{
    public TaggingCanvasTagsContextMenuItemView()
    {
        InitializeComponent();
    }

    // The menu's view model reaches this view once it is in its menu item's popup, after loading.
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is TaggingShapesHierarchyContextMenuViewModel viewModel && Content is Grid rootGrid && !rootGrid.Children.OfType<ContextMenu>().Any())
        {
            var menu = DependencyResolver.TryGet<IContextMenuService>()
                .CreateContextMenuWithCustomViews(viewModel.TagGroupsContextMenuItems);
            Grid.SetRow(menu, 2);
            rootGrid.Children.Add(menu);
        }
    }

    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
    }
}
