/*
 * Gets and stores edit states by id, and reads or writes a nullable condense start-late value for
 * each edit id.
 */
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IEditProvider
    {
        CustomerEditState GetEdit(string id);
        void AddOrUpdate(CustomerEditState edit);
        int? GetCondenseStartLate(string editId);
        void SetCondenseStartLate(string editId, int? value);
    }
}
