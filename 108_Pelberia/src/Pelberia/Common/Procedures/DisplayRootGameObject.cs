/*
 * Supplies the child list for a root GameObject in the hierarchy view: every direct child
 * transform is listed without filtering, and any node named ModelRoot is forced open.
 */
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DisplayRootGameObject : DisplayFoldable
    {
        public override List<object> GetCustomChildList(object parentValue, TypeInstanceTracker tracker, out TypeInstanceTracker.TrackerInitFunc trackerInitFunc)
        {
            // CheckForModelRoot is handed back as the init function, so trackers whose Transform
            // is named ModelRoot start expanded too.
            trackerInitFunc = CheckForModelRoot;
            GameObject parentGameObject = parentValue as GameObject;

            if (parentGameObject == null)
            {
                // A null parent is logged with the tracker's counter but is not fatal; the method
                // still returns an empty list.
                Debug.LogError("Trying to access null gameObject for tracker " + tracker.Counter);
            }

            if (parentGameObject != null && parentGameObject.name == "ModelRoot")
            {
                tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Expanded;
            }

            List<object> list = new List<object>();
            Transform parentTransform = null;
            if (parentGameObject != null)
            {
                parentTransform = parentGameObject.transform;
            }

            if (parentTransform != null)
            {
                foreach (Transform child in parentTransform)
                {
                    list.Add(child);
                }
            }
            return list;
        }

        private void CheckForModelRoot(TypeInstanceTracker tracker)
        {
            Transform transformValue = tracker.Value as Transform;

            if (transformValue.name == "ModelRoot")
            {
                tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Expanded;
            }
        }

    }
}
