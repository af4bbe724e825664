/*
 * List display for event operations. Once the list holds at least one element, it hides the
 * dropdown for adding new elements and makes the first expanded height 115 smaller.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DisplayEventOperationList : DisplayFoldableList
    {
        protected override void RefreshToggleState()
        {
            base.RefreshToggleState();

            if (_chooseNewElementDropdown != null && _tracker.ChildCount >= 1)
            {
                _chooseNewElementDropdown.gameObject.SetActive(false);
            }
        }

        public override float GetInitialExpandedHeight(TypeInstanceTracker tracker)
        {
            return base.GetInitialExpandedHeight(tracker) - (tracker.ChildCount >= 1 ? 115 : 0);
        }
    }
}
