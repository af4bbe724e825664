/*
 * Accepts file drops onto a GridView and never starts a drag. DragOver keeps only drags that carry
 * file names and resolves the row under the pointer, or the last visible row for empty space, then
 * shows position feedback. CanDrop asks the grid's DataContext, when it implements
 * IDragDropTarget<FileNamesListData>, whether the files fit. OnDrop hands them to that same target
 * along with the base class's CurrentDropData. Exceptions from the target are logged; in CanDrop
 * they count as a refused drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Pelberia.Data;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Themes.Avalonia.Controls;
using DropData = Pelberia.Client.Controls.Avalonia.DragDrop.DropData;

namespace Pelberia.Editor.View.Behaviors
{
    using Logger = Pelberia.Data.Logger;

    public class GridViewFileNamesDragDropBehavior<TItem> : GridViewDragDropBehavior<TItem>
    {
        protected override DropData? DragOver(DragEventArgs e)
        {
            // A drag without file names returns null and leaves DragEffects unchanged.
            if(e.Data.GetFileNames() == null)
            {
                return null;
            }

            IEnumerable<string>? draggingFileNames = e.Data.GetFileNames();
            // An empty file list is refused.
            if (draggingFileNames == null || !draggingFileNames.Any())
            {
                e.DragEffects = DragDropEffects.None;
                return null;
            }

            // Subclass hook to reject some file sets. The default accepts all of them.
            if (ShouldIgnoreFileNames(draggingFileNames))
            {
                e.DragEffects = DragDropEffects.None;
                return null;
            }

            var draggedOverControl = (e.Source as Visual)?.FindAncestorOfType<DataGridRow>();
            var currentDropPosition = GetDropPositionFromPoint(e, draggedOverControl);

            // Same empty-space fallback as the parent DragOver, but without the group-header
            // lookup or the CoerceDropPosition hook.
            if (draggedOverControl == null)
            {
                var header = AssociatedObject.FindDescendantOfType<DataGridColumnHeadersPresenter>();
                if (e.GetPosition(header).Y > header.Bounds.Height && AssociatedObject.ItemsSource.Any())
                {
                    draggedOverControl = AssociatedObject.FindDescendantOfType<DataGridRowsPresenter>()
                        .GetVisualChildren()
                        .OfType<DataGridRow>()
                        .Where(r => r.IsVisible)
                        .OrderBy(r => r.Bounds.Bottom)
                        .LastOrDefault();
                    currentDropPosition = DropPosition.After;
                }
            }

            // Subclasses can turn this off to drop without any insertion marker while the position
            // is still computed.
            if (ShouldShowDropPositionFeedbackPresenter)
            {
                ShowDropPositionFeedbackPresenter<DataGridRowsPresenter>(draggedOverControl, currentDropPosition);
            }

            var draggedOverItem = draggedOverControl?.DataContext;
            var dropData = new DropData(currentDropPosition, false, draggedOverItem);
            // CanDrop sets DragEffects itself, so this method only returns the data or null.
            if (!CanDrop(e, dropData))
            {
                HideDropPositionFeedbackPresenter();
                e.Handled = true;
                return null;
            }

            e.Handled = true;
            return dropData;
        }

        protected virtual bool ShouldShowDropPositionFeedbackPresenter => true;

        protected override bool CanDrop(DragEventArgs e, DropData dropData)
        {
            // The grid is the event source itself or its nearest GridView ancestor, and AllowDrop
            // must be true on it.
            var targetGridView = e.Source as GridView ?? (e.Source as Visual)?.FindAncestorOfType<GridView>();

            if(targetGridView is null || !targetGridView.GetValue<bool>(global::Avalonia.Input.DragDrop.AllowDropProperty))
            {
                e.DragEffects = DragDropEffects.None;
                return false;
            }

            var draggedFileNames = GetDraggedFileNames(e);
            if (draggedFileNames is not null)
            {
                // The grid's DataContext decides: acceptance gives Move, refusal gives None. A
                // DataContext that is not a file-name target falls through to the base check.
                if (targetGridView.DataContext is IDragDropTarget<FileNamesListData> dropTarget)
                {
                    try
                    {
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

        protected override void OnDrop(object? sender, DragEventArgs e)
        {
            // Feedback is hidden first, so it disappears whatever the target does with the drop.
            HideDropPositionFeedbackPresenter();

            var targetGridView = e.Source as GridView ?? (e.Source as Visual)?.FindAncestorOfType<GridView>();

            var draggedFileNames = GetDraggedFileNames(e);
            if (draggedFileNames != null)
            {
                if(targetGridView?.DataContext is IDragDropTarget<FileNamesListData> dropTarget)
                {
                    try
                    {
                        dropTarget.AcceptDrop(CurrentDropData, draggedFileNames);
                    }
                    catch(Exception ex)
                    {
                        Logger.Warning(ex, $"AcceptDropFileNames not handled properly by target of type {dropTarget.GetType()}");
                    }
                }
            }
        }

        /// <summary>
        /// Only receives drops; it never starts a drag.
        /// </summary>
        protected override bool CanInitiateDrag(InitiateDragData initiateDragData) => false;

        /// <summary>
        /// Hook called after the empty check in DragOver; returning true refuses the drag.
        /// </summary>
        protected virtual bool ShouldIgnoreFileNames(IEnumerable<string> draggingFileNames) => false;
    }
}
