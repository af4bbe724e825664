/*
 * Edits GrabbableConfigurationAction entries. On selection, HighlightOffset becomes a position
 * gizmo with the highlight shown, and either grab-point list is set up through SetGrabPoint; the
 * tracker info then goes to the transform manipulation context. Validation only requires a
 * resolvable Target reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using RTG;

namespace Pelberia.Common.Procedures
{
    public class GrabbableConfigurationActionSyncHandler : ConfigurationActionSyncHandler<GrabbableConfigurationAction>
    {

        public GrabbableConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync) { }


        protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, GrabbableConfigurationAction value, List<JsonEditor.TypeInstanceTracker> selectedChildren)
        {
            TrackerInfo trackInfo = new TrackerInfo(tracker);
            // Only the first selected child is inspected. Any other field, or no selection, passes
            // the base tracker info unchanged.
            if (selectedChildren.Count > 0)
            {
                var selected = selectedChildren[0];
                switch (selected.LocalId)
                {
                    case "HighlightOffset":
                        TrackerInfo childInfo = new TrackerInfo(tracker, false);
                        childInfo.SetPosition(selected.LocalId);
                        childInfo.ShowHighlight = true;
                        trackInfo.SetCustomChild(childInfo);

                        break;

                    case "LeftGrabPoints":
                    case "RightGrabPoints":
                        trackInfo.SetGrabPoint(tracker, selectedChildren);
                        break;
                }
            }
            await Sync.SetTransformManipulationContext(trackInfo);

        }

        public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
        {
            GameObject targetGO;
            // The reference error text is returned as it comes; null means Target resolved.
            string referenceErrorString = ValidateReferenceField(displayTracker, "Target", out targetGO);
            if (referenceErrorString != null)
                return referenceErrorString; 
            return null;
        }
    }
}
