using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels;

public class AddClipTagsContextMenuItemView : UserControl, IViewOfMenuItemWithCustomView
{
    public AddClipTagsContextMenuItemView()
    {
        InitializeComponent();
    }

    private void Grid_OnInitialized(object sender, System.EventArgs e)
    {
        var rootGrid = sender as Grid;
        var menu = DependencyResolver.TryGet<IContextMenuService>()
            .CreateContextMenuWithCustomViews(((ClipHierarchyContextMenuViewModel)DataContext).TagGroupsMenuItems);
        Grid.SetRow(menu, 3);
        rootGrid.Children.Add(menu);
    }
    
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.1.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
    }
}
