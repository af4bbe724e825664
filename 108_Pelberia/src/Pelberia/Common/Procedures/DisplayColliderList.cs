using System;
using System.Collections.Generic;
using Common.CVI;
using UnityEngine;
using UnityEngine.UI;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Panel for List&lt;ColliderDescription&gt;. The add button must not be used for this list.
    /// </summary>
    public class DisplayColliderList : DisplayFoldableList
    {
        #region copied from DisplayColliderList_SynergyJson
        // This function used to be a thing that added elements from the unity editor interface, now its
        // move building has been rescoped to be just cube holder construction, and the functionality
        // has moved to the cube holder wrapper
        // Keep the function interface as the type instance tracker needs to see it!
        
        protected override void NewElementClicked()
        {
            // This override must stay because the type instance tracker looks for it. Any call to
            // it is treated as an error.
            throw new Exception("Supposed obsolete way of adding colliders called");
        }

        private void PerformAction(ActionRecord record)
        {
            if (record.Valid)
            {
                _tracker.Window.UndoStack.RecordAndPerformAction(record, false);
            }
        }
        #endregion

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }

            // Matches only an exact List<ColliderDescription>.
            return type == typeof(List<ColliderDescription>);
        }
    }
}
