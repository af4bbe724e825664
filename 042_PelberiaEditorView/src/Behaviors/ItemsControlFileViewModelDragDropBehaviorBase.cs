/*
 * Handles file drops onto a control without positioning: each accepted drag gets DropData placed
 * After with no target item. CanDrop requires the resolved target to allow drops. When the drag
 * carries file names, the target's DataContext, if it implements
 * IDragDropTarget<FileNamesListData>, accepts or refuses them. An accepted drag marks its event
 * source as dragged over. OnDragLeave and OnDrop clear that mark, and OnDrop passes the file names
 * to AcceptDrop. Target exceptions are logged and do not propagate.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Data;

namespace Pelberia.Editor.View.Behaviors
{
    using Logger = Pelberia.Data.Logger;

    public abstract class ItemsControlFileViewModelDragDropBehaviorBase<TView> : DragDropBehaviorBase<TView, FileNamesListData>
        where TView:Control
    {
        protected override DropData? DragOver(DragEventArgs e)
        {
            if(e.Data.GetFileNames() is null)
            {
                e.DragEffects = DragDropEffects.None;
                return null;
            }

            var dropData = new DropData(DropPosition.After, false);
            // A refused drag returns null before the highlight is set, so refused targets are
            // never marked.
            if (!CanDrop(e, dropData))
            {
                e.Handled = true;
                return null;
            }

            if (e.Source is Control source)
            {
                // The mark goes on the element under the pointer, which may be a child of the
                // behavior's control.
                DraggedOverElement.SetIsDraggedOver(source, true);
            }

            e.Handled = true;
            return dropData;
        }

        /// <summary>
        /// Only receives file drops; it never starts a drag.
        /// </summary>
        protected override bool CanInitiateDrag(InitiateDragData initiateDragData) => false;

        protected override bool CanDrop(DragEventArgs e, DropData dropData)
        {
            var targetFrameworkElement = ResolveTarget(e);

            if (targetFrameworkElement is null || !targetFrameworkElement.GetValue<bool>(DragDrop.AllowDropProperty))
            {
                e.DragEffects = DragDropEffects.None;
                return false;
            }

            var draggedFileNames = GetDraggedFileNames(e);
            if (draggedFileNames is not null)
            {
                if(targetFrameworkElement.DataContext is IDragDropTarget<FileNamesListData> dropTarget)
                {
                    try
                    {
                        // Acceptance shows Move and refusal shows None. A throwing target is
                        // logged and refused.
                        var canDrop = dropTarget.CanAcceptDrop(draggedFileNames, dropData);
                        e.DragEffects = canDrop ? DragDropEffects.Move : DragDropEffects.None;
                        return canDrop;
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning(ex, $"CanAcceptDrop not handled properly by dropTarget of type {dropTarget.GetType()}");
                        e.DragEffects = DragDropEffects.None;
                        return false;
                    }
                }
            }

            return base.CanDrop(e, dropData);
        }
        
        /// <summary>
        /// The default target is the event source only when it is itself a TView. A source of
        /// another type resolves to null, so CanDrop refuses it.
        /// </summary>
        protected virtual TView? ResolveTarget(DragEventArgs e) => e.Source as TView;

        protected override void OnDragLeave(object? sender, EventArgs e)
        {
            base.OnDragLeave(sender, e);
            // Clears the highlight on the sender and on the event source, where DragOver set it.
            if (sender is Control targetFrameworkElement)
            {
                DraggedOverElement.SetIsDraggedOver(targetFrameworkElement, false);
            }

            // Only routed events carry a Source; for plain EventArgs only the sender is cleared.
            if (e is RoutedEventArgs { Source: Control source })
            {
                DraggedOverElement.SetIsDraggedOver(source, false);
            }
        }

        protected override void OnDrop(object? sender, DragEventArgs e)
        {
            if (e.Source is Control source)
            {
                DraggedOverElement.SetIsDraggedOver(source, false);
            }

            var targetFrameworkElement = ResolveTarget(e);
            var draggedFileNames = GetDraggedFileNames(e);
            if (draggedFileNames != null)
            {
                if(targetFrameworkElement?.DataContext is IDragDropTarget<FileNamesListData> dropTarget)
                {
                    try
                    {
                        // CurrentDropData comes from the base class and is passed together with
                        // the file names.
                        dropTarget.AcceptDrop(CurrentDropData, draggedFileNames);
                    }
                    catch(Exception ex)
                    {
                        Logger.Warning(ex, $"AcceptDropFileNames not handled properly by target of type {dropTarget.GetType()}");
                    }
                }
            }
        }
    }
}
