/*
 * Builds the gizmo setup for a LookAtOperation when it is selected. HighlightOffset becomes a
 * position handle with the highlight shown. The progress indicator fields share one child that
 * attaches an eye-icon progress indicator to that offset. The resulting tracker info is then
 * passed to the transform manipulation context.
 */
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class LookAtOperationSyncHandler : OperationSyncHandler<LookAtOperation>
    {
        public LookAtOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        protected override async void OnSelect(TypeInstanceTracker tracker, LookAtOperation value, List<TypeInstanceTracker> selectedChildren)
        {
            TrackerInfo trackInfo = new TrackerInfo(tracker);
            // With no child selected, or any other field, only the base tracker info is passed on.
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

                    case "ProgressIndicatorOffset":
                    case "Duration":
                    case "ProgressIndicatorHeightOffset":
                        Debug.Log("Setting up lookat Highlight child");
                        TrackerInfo childInfo2 = new TrackerInfo(tracker, false);
                        childInfo2.SetPosition("HighlightOffset");
                        // ProgressIndicatorOffset, Duration and ProgressIndicatorHeightOffset all
                        // build this same child. It still moves HighlightOffset and gives the
                        // indicator the names of its offset, height and duration fields.
                        childInfo2.SetProgressIndicatorData("HighlightOffset", "ProgressIndicatorOffset", "ProgressIndicatorHeightOffset", null, "Duration", 1, false, Highlighting.ProgressIndicatorIcon.Eye);
                        trackInfo.SetCustomChild(childInfo2);
                        break;

                }
            }
            await Sync.SetTransformManipulationContext(trackInfo);
        }
    }

}
