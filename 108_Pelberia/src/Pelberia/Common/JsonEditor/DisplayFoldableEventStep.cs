/*
 * Foldable for EventStep values that takes its icon and title from the step's operations. Setup
 * shows the icon of the first Operation child tracker, and GetDerivedDisplayTitle tries the first
 * operation's display text, then its type display name, then the fixed text "Event step".
 */
using System.Collections.Generic;
using Pelberia.Common.Procedures;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayFoldableEventStep : DisplayFoldable
    {
        public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent,
            bool isNewSetup)
        {
            base.Setup(frame, tracker, label, nullable, parent, isNewSetup);

            // Slightly hacky way to update icon as this is the bottom of the display tree for event steps
            List<TypeInstanceTracker> operations = tracker.FindChildrenOfType(typeof(Operation));
            // With no icon component or no operations, the icon stays as the base setup left it.
            if (_icon != null && operations.Count > 0)
            {
                // Just need one for the icon
                UnityEngine.Sprite icon = operations[0].TypeInfo.IconSprite;
                _icon.sprite = icon;
                // The icon is hidden when the first operation's type has no sprite.
                _icon.gameObject.SetActive(icon != null);
            }
        }

        protected override string GetDerivedDisplayTitle()
        {
            if (Tracker.Value is not EventStep step)
            {
                return null;
            }

            string title = null;
            // A null or empty Operations list skips both lookups and ends in the fixed fallback.
            if (step.Operations?.Count > 0)
            {
                title = step.Operations[0].DisplayText;
            }

            if (string.IsNullOrEmpty(title))
            {
                if (step.Operations?.Count > 0)
                {
                    title = DisplayTypeInfo.GetCachedInfoForType(step.Operations[0].GetType()).TypeDisplayName;
                }
            }

            if (string.IsNullOrEmpty(title))
            {
                title = "Event step";
            }

            return title;
        }
    }
}
