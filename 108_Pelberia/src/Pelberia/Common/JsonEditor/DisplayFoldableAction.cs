/*
 * Foldable for ConfigurationAction values whose label title is the action type's display name from
 * DisplayTypeInfo, falling back to "Action" when that name is empty.
 */
using Pelberia.Common.Procedures;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayFoldableAction : DisplayFoldable
    {
        protected override string GetDerivedDisplayTitle()
        {
            if (Tracker.Value is not ConfigurationAction action)
            {
                return null;
            }

            string title = DisplayTypeInfo.GetCachedInfoForType(action.GetType()).TypeDisplayName;
            if (string.IsNullOrEmpty(title))
            {
                title = "Action";
            }

            return title;
        }
    }
}
