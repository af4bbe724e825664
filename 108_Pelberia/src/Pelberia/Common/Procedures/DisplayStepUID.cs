/*
 * Shows a step UID as a speech-key field labelled "Guidance". When the tracked value is empty or
 * not a string the field is collapsed, and when it holds text it is expanded. The speech field is
 * then bound to the tracker using the key with its prefix removed.
 */
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Display node for step UIDs. Presents as a SpeechKeyField with its own special rules.
    /// </summary>
    public class DisplayStepUID : DisplaySpeechKeyField
    {
        public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent, bool isNewSetup)
        {
            // Any label passed in by the caller is replaced.
            label = "Guidance";
            base.Setup(frame, tracker, label, nullable, parent, isNewSetup);
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);
            // A value that is not a string reads as null here and is treated the same as empty.
            if (string.IsNullOrEmpty(_tracker.Value as string))
            {
                if (_tracker.ExpandedState != TypeInstanceTracker.ExpansionState.Collapsed)
                {
                    ChangeExpand(false, true);
                }
            }
            else if (_tracker.ExpandedState != TypeInstanceTracker.ExpansionState.Expanded)
            {
                ChangeExpand(true, false);
            }
            // Runs after the base SetTracker, using the LastSetValue available at that point.
            _speechField.SetTracker(tracker, ProcedureIDSet.RemovePrefix(LastSetValue));
        }
    }
}
