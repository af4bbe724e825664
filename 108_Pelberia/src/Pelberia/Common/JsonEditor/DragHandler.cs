/*
 * Tracks one drag at a time in the JSON editor: the dragged tracker and its display, the recipient
 * under the pointer and the placeholder shown there. Displays report hits through
 * TestIfDragOverThis, UpdateDrag turns the current hit into a placeholder and scroll-roll state
 * for its window, and ReleaseDragged applies the drop and clears everything. ListDrag turns a
 * reorder into an undoable move between list positions.
 */
using Pelberia.Common.Procedures;
using Pelberia.Common.UI;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    public class DragHandler
    {
        public TypeInstanceTracker CurrentlyDragged = null;
        public DisplayBase CurrentlyDraggedDisplay = null;
        private IDragRecipient _currentlyDraggedOver = null;
        public IDragPlaceHolder DragPlaceHolder = null;
        public float DragOverVerticalHitFactor = 0;
        
        private JsonWindow _currentlyOverWindow;

        /// <summary>
        /// Used for the no temporary placement mode.  Otherwise DragPlaceHolder is now always the same as this.
        /// </summary>
        public IDragRecipient CurrentlyDraggedOver
        {
            get { return _currentlyDraggedOver; }
            set { _currentlyDraggedOver = value; }
        }

        /// <summary>
        /// Returns true while something is being dragged over; a change of window clears the old
        /// window's roll state and starts a new one, otherwise the current window's roll is
        /// updated.
        /// </summary>
        public bool UpdateDrag()
        {
            if (CurrentlyDraggedOver != null)
            {
                if (_currentlyOverWindow != CurrentlyDraggedOver.Window)
                {
                    _currentlyOverWindow?.ClearDragRollState();
                    _currentlyOverWindow = CurrentlyDraggedOver.Window;
                    _currentlyOverWindow.StartDragRollState(CurrentlyDragged.DragTestPoint);
                }
                else
                {
                    _currentlyOverWindow?.UpdateDragRoll(CurrentlyDragged.DragTestPoint);
                }
             
                
                // The placeholder is replaced only when the drag-over target is a different
                // object, so repeated frames over the same recipient keep it.
                if (CurrentlyDraggedOver != (object) DragPlaceHolder)
                {
                    DragPlaceHolder?.RemoveTemporaryDragRecipient();
                    DragPlaceHolder =
                        CurrentlyDraggedOver.GetDragPlaceHolder(CurrentlyDragged, DragOverVerticalHitFactor);
                }

                return true;
            }

            return false;
        }

        public void SetAsDragged(TypeInstanceTracker tracker, DisplayBase display)
        {
            _currentlyOverWindow?.ClearDragRollState();
            CurrentlyDragged = tracker;
            CurrentlyDraggedDisplay = display;
            CurrentlyDragged.InvalidateHeightForThisAndParents();
        }

        /// <summary>
        /// Only the tracker currently dragged may release; a drop is applied only when requested
        /// and a placeholder exists, and the drag state is always cleared afterwards.
        /// </summary>
        public void ReleaseDragged(TypeInstanceTracker tracker, bool tryToPerform = false)
        {
            if (CurrentlyDragged != tracker)
            {
                return;
            }


            if (tryToPerform && DragPlaceHolder != null && CurrentlyDragged != null)
            {
                DragPlaceHolder.ApplyDrag(CurrentlyDragged);
            }

            ClearDrag();
        }

        /// <summary>
        /// Resets every part of the drag state, cancelling the display drag and removing any
        /// temporary placeholder.
        /// </summary>
        public void ClearDrag()
        {
            if (CurrentlyDragged != null)
            {
                CurrentlyDragged.InvalidateHeightForThisAndParents();
                CurrentlyDragged = null;
            }

            if (CurrentlyDraggedDisplay != null)
            {
                CurrentlyDraggedDisplay.CancelDrag();
                CurrentlyDraggedDisplay = null;
            }

            if (DragPlaceHolder != null)
            {
                DragPlaceHolder.RemoveTemporaryDragRecipient();
                DragPlaceHolder = null;
            }

            if (CurrentlyDraggedOver != null)
            {
                CurrentlyDraggedOver = null;
            }
            
            _currentlyOverWindow = null;
        }


        /// <summary>
        /// The dragged tracker cannot be its own recipient; a child drag target reported by the
        /// display takes precedence over the tracker itself.
        /// </summary>
        public void TestIfDragOverThis(TypeInstanceTracker tracker, DisplayBase displayedBase, JsonWindow window)
        {
            if (CurrentlyDragged != null && CurrentlyDragged != tracker)
            {
                //finger must be within the actual window to change the drag over display.  No other window supported for now due to issues choosing the wrong one.
                if (!window.WorldPosWithinRect(CurrentlyDragged.DragTestPoint))
                {
                    return;
                }
                
                float verticalHit;

                if (displayedBase.ContainsWorldSpacePoint(CurrentlyDragged.DragTestPoint, out verticalHit))
                {
                    IDragRecipient child;
                    if (!displayedBase.TestChildDragTarget(CurrentlyDragged, out child))
                    {
                        child = tracker;
                    }

                    if (child != null)
                    {
                        CurrentlyDraggedOver = child;
                        DragOverVerticalHitFactor = verticalHit;
                    }
                }
            }
        }

        /// <summary>
        /// Both trackers must have parents with nested trackers; a drop onto the same position
        /// records no action.
        /// </summary>
        public static void ListDrag(TypeInstanceTracker dragged, TypeInstanceTracker recipient)
        {
            var fromParent = dragged.Parent;
            
            // Elements can be reordered in a list
            int fromIndex = fromParent.NestedTrackers.IndexOf(dragged);
            var toParent = recipient.Parent;
            int toIndex = toParent.NestedTrackers.IndexOf(recipient);
            if (fromParent == toParent)
            {
                //When removing the item from the list, we mess with the indices, so adjust it before inserting it
                if (toIndex < fromIndex)
                {
                    fromIndex--;
                }
                else if (toIndex > fromIndex)
                {
                    // For a target after the source in the same list, moving from index 1 onto the
                    // element at index 4 gives toIndex 3.
                    toIndex--;
                }
            }

            var value = dragged;
            
            if (fromParent != toParent || fromIndex != toIndex)
            {
                var action = new MoveActionRecord(
                    value,
                    fromParent, fromIndex,
                    toParent, toIndex);
                fromParent.Window.UndoStack.RecordAndPerformAction(action); //move between lists
            }
        }
    }
}
