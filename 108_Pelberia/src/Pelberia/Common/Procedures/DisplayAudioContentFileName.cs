/*
 * Edits an audio entry's file name through the parent DisplayFoldable's label input field instead
 * of its own. It stays visible when collapsed and calls ChangeExpand(true, false) whenever a new
 * value is set.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.Procedures
{
    public class DisplayAudioContentFileName : DisplaySimpleLine
    {
        protected override void TriggerSetOfNewValue() => ChangeExpand(true, false);

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            ReplaceInputField((_parent as DisplayFoldable).LabelInputField.InputField);
            base.SetTracker(tracker);
        }

        public override bool PresentWhenCollapsed() => true;
    }
}
