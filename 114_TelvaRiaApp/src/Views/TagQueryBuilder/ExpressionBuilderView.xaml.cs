/*
 * Lets the user rearrange an expression tree by drag and drop. Handlers are attached to each tree
 * item container when it is prepared and detached when it is cleared. A pointer press on an item
 * that is not artificial starts a Move drag that carries the item's view model as Text data. The
 * view model marks the allowed drop targets for the drag and clears them once it ends. A drop
 * passes the dragged and target expressions to ChangeExpressionPlacement.
 */
using Pelberia;
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using TelvaRia.Controls.Extensions;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class ExpressionBuilderView : UserControl
{
    private readonly TreeView _treeView;

    public ExpressionBuilderView()
    {
        InitializeComponent();
        // nameof yields the string "TreeView", so the XAML must name its tree control exactly
        // that.
        _treeView = this.FindControl<TreeView>(nameof(TreeView));
        // These two subscriptions cover only the top-level containers; OnItemMaterialized extends
        // them to nested levels.
        _treeView.ContainerClearing += OnItemDematerialized;
        _treeView.ContainerPrepared += OnItemMaterialized;
        _treeView.FixItemDematerializedBug();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void OnItemMaterialized(object? sender, ContainerPreparedEventArgs e)
    {
        // Each new container also subscribes to its own containers so deeper levels get the same
        // drag and drop handlers recursively.
        var item = (TreeViewItem)e.Container;
        item.PointerPressed += OnTreeViewItemPointerPressed;
        item.ContainerClearing += OnItemDematerialized;
        item.ContainerPrepared += OnItemMaterialized;
        item.AddHandler(DragDrop.DropEvent, OnDrop);
    }

    private void OnItemDematerialized(object? sender, ContainerClearingEventArgs e)
    {
        var item = (TreeViewItem)e.Container;
        item.PointerPressed -= OnTreeViewItemPointerPressed;
        item.ContainerClearing -= OnItemDematerialized;
        item.ContainerPrepared -= OnItemMaterialized;
        item.RemoveHandler(DragDrop.DropEvent, OnDrop);
    }

    private void OnTreeViewItemPointerPressed(object sender, PointerPressedEventArgs e)
    {
        _ = OnTreeViewItemPointerPressedAsync(sender, e);
    }

    private async Task OnTreeViewItemPointerPressedAsync(object sender, PointerPressedEventArgs e)
    {
        if (!CanDrag(sender, e))
        {
            return;
        }

        // The item's DataContext becomes the drag payload, stored under DataFormats.Text in the
        // next lines.
        var expression = (ExpressionViewModelBase)((StyledElement)sender).DataContext!;

        var data = new DataObject();
        data.Set(DataFormats.Text, expression);

        var vm = (IExpressionBuilderViewModel)DataContext!;
        // Drop targets are marked before the drag starts so the tree can show them while the drag
        // is in progress.
        vm.UpdateAllowDropProperties(expression);

        await DragDrop.DoDragDrop(e, data, DragDropEffects.Move);

        // Runs after DoDragDrop completes, whether or not the drag ended in a drop.
        vm.ClearAllowDropProperties();
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
        // Only data holding an expression view model is accepted, and only the innermost item
        // under the pointer acts on the drop.
        if (!CanDrop(sender, e) || EventComesFromParentTreeItem(sender, e))
        {
            return;
        }

        var dragedExpression = (ExpressionViewModelBase)e.Data.Get(DataFormats.Text)!;
        var droppedExpression = (ExpressionViewModelBase)((StyledElement)sender).DataContext!;

        var vm = (IExpressionBuilderViewModel)DataContext!;
        vm.ChangeExpressionPlacement(dragedExpression, droppedExpression);

        // Marking the event handled stops ancestor items from also acting on the same drop as it
        // bubbles.
        e.Handled = true;
    }

    private bool CanDrag(object sender, RoutedEventArgs e)
    {
        if (((ExpressionViewModelBase)((StyledElement)sender).DataContext!).IsArtifical)
        {
            return false;
        }

        return !EventComesFromParentTreeItem(sender, e);
    }

    private bool CanDrop(object sender, DragEventArgs e)
    {
        // A missing entry or any other payload type fails the type test, so such drags are
        // ignored.
        return e.Data.Get(DataFormats.Text) is ExpressionViewModelBase;
    }

    /// <summary>
    /// Lists the TreeViewItems from the event source upward, innermost first, and returns true when
    /// the sender is not the innermost one. For example, a press on a grandchild item bubbles to
    /// the grandchild first, which passes, and then to its parent, which is rejected. If no item is
    /// found, the result is false.
    /// </summary>
    private bool EventComesFromParentTreeItem(object sender, RoutedEventArgs e)
    {
        var parentTreeViewItems = ((Visual)e.Source!)
            .GetSelfAndVisualAncestors().OfType<TreeViewItem>().ToList();

        return parentTreeViewItems.Any() && !sender.Equals(parentTreeViewItems.First());
    }
}
