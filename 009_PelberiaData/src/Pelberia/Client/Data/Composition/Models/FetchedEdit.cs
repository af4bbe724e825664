/*
 * Wraps one CustomerEditState, set in the constructor and read-only afterward.
 */
using Pelberia.Data;

namespace Pelberia.Client.Data.Composition.Models
{
    public class FetchedEdit
    {
        public FetchedEdit(CustomerEditState edit)
        {
            Edit = edit;
        }

        public CustomerEditState Edit { get; }
    }
}
