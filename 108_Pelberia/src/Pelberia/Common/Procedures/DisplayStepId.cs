using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class DisplayStepId : DisplaySimpleLine
    {
        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            // Don't allow edits to the StepID
            ReplaceInputField((_parent as DisplayFoldable).LabelInputField.InputField);
            base.SetTracker(tracker);
        }

        public override bool PresentWhenCollapsed()
        {
            // For collapsed procedure steps, display StepID
            return true;
        }
    }
}
