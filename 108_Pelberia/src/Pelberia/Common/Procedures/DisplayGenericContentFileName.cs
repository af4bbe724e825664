/*
 * Shows a content file name in the parent foldable's label input field, using that field for
 * output, and stays visible when the foldable collapses.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DisplayGenericContentFileName : DisplaySimpleLine
    {
        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            // Replace the line line input field with a output field:
            ReplaceInputField(((object)_parent as DisplayFoldable).LabelInputField.InputField);
            // The swap happens before base.SetTracker so the value is written into the label
            // field.
            base.SetTracker(tracker);
        }

        public override bool PresentWhenCollapsed()
        {
            return true;
        }
    }
}
