/*
 * Convenience methods over IEditProvider: a bulk AddOrUpdate that feeds edit states to the
 * single-item overload, and a check for whether an edit has a condense-start-late value.
 */
using System.Collections.Generic;
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public static class IEditProviderExtensions
    {
        public static void AddOrUpdate(this IEditProvider provider, IEnumerable<CustomerEditState> edits)
        {
            // Edits are applied one at a time in enumeration order, and an empty sequence changes
            // nothing.
            foreach(CustomerEditState edit in edits)
            {
                provider.AddOrUpdate(edit);
            }
        }

        public static bool HasCondenseStartLateSet(this IEditProvider provider, string editId)
        {
            // True whenever GetCondenseStartLate returns a non-null value for this edit id,
            // whatever that value is.
            return provider.GetCondenseStartLate(editId).HasValue;
        }
    }
}
