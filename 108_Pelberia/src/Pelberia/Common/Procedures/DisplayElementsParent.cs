/*
 * Shows an ElementsParent in the editor as a foldable row whose children are its direct child
 * transforms, leaving out gizmo objects, instead of its serialized fields.
 */
using UnityEngine;
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;

namespace Pelberia.Common.Procedures
{
    public class DisplayElementsParent : DisplayFoldable
    {
        public override List<object> GetCustomChildList(object parentValue, TypeInstanceTracker tracker, out TypeInstanceTracker.TrackerInitFunc trackerInitFunc)
        {
            trackerInitFunc = null;

            var elementsParent = parentValue as ElementsParent;

            List<object> childList = new List<object>();
            Transform elementsParentTransform = null;
            if (elementsParent != null)
                elementsParentTransform = elementsParent.transform;
            // A missing ElementsParent or transform gives an empty list, not null.
            if (elementsParentTransform == null)
                return childList;

            foreach (Transform child in elementsParentTransform)
            {
                if (!ProcedureEditViewSync.IsGizmoObject(child))
                    childList.Add(child);
            }

            return childList;
        }
    }
}
