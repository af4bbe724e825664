/*
 * Builds the context menu for a tagging canvas. It picks one of three view models from what was
 * hit and what is selected, creates that view model through the DI container, and hands its root
 * items to the context-menu service. The view model then becomes the menu's DataContext, so
 * bindings in the custom item views resolve against it.
 */
using Avalonia.Controls;
using SkiaSharp;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging.ContextMenu;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Avalonia.ContextMenu;

namespace Pelberia.Editor.View.Services;

internal class TaggingShapesContextMenuViewFactory : ITaggingShapesContextMenuViewFactory
{
    private readonly IDependencyInjectionContainer _diContainer;
    private readonly IContextMenuService _contextMenuService;
    private readonly ITagHierarchyRepository _tagHierarchyRepository;

    public TaggingShapesContextMenuViewFactory(IDependencyInjectionContainer diContainer, IContextMenuService contextMenuService,
        ITagHierarchyRepository tagHierarchyRepository)
    {
        _diContainer = diContainer;
        _contextMenuService = contextMenuService;
        _tagHierarchyRepository = tagHierarchyRepository;
    }

    public async Task<Control> CreateContextMenuView(TaggingCanvasViewModel taggingCanvas, SKPoint location, object itemHit)
    {
        BaseContextMenuViewModel vm;

        // The add-button hit test is checked first, so clicking a shell's add button opens its own
        // menu even when shapes are selected.
        if (itemHit is ShellShape shell && shell.HitTestAddButton(location))
        {
            vm = _diContainer.CreateInstance<ShellShapeAddMultipleButtonsContextMenuViewModel>(taggingCanvas, location, itemHit);
        }
        else if (!taggingCanvas.SelectedShapes.Any())
        {
            // Nothing is selected, so the canvas-level menu is used, and it also receives the
            // click location.
            vm = _diContainer.CreateInstance<TaggingCanvasContextMenuViewModel>(taggingCanvas, location);
        }
        else
        {
            // At least one shape is selected, and the hierarchy menu is built from the canvas
            // alone; neither the location nor the hit item is passed.
            vm = _diContainer.CreateInstance<TaggingShapesHierarchyContextMenuViewModel>(taggingCanvas);
        }

        ContextMenu menu = _contextMenuService.CreateContextMenuWithCustomViews(vm.RootMenuItems);
        menu.DataContext = vm;
        return menu;
    }
}
