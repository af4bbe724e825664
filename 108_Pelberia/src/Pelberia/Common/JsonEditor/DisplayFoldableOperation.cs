/*
 * Foldable for Operation values whose label title is the operation type's display name from
 * DisplayTypeInfo, falling back to "Operation" when that name is empty.
 */
using Pelberia.Common.Procedures;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayFoldableOperation : DisplayFoldable
    {
        protected override string GetDerivedDisplayTitle()
        {
            if (Tracker.Value is not Operation operation)
            {
                return null;
            }

            string title = DisplayTypeInfo.GetCachedInfoForType(operation.GetType()).TypeDisplayName;
            if (string.IsNullOrEmpty(title))
            {
                title = "Operation";
            }

            return title;
        }
    }
}
