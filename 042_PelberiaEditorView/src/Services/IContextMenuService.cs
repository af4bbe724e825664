/*
 * Builds an Avalonia ContextMenu from a sequence of context menu item view models.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.View.Services;

public interface IContextMenuService
{
    ContextMenu CreateContextMenuWithCustomViews(IEnumerable<ContextMenuItemViewModel> menuItems);
}
