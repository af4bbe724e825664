using LanvaLix.Editor;
using Pelberia.Data;

namespace Pelberia.Editor.Services.Content;

/// <summary>
/// The state of an edit put together on the fly (e.g. a composite matrix over several edits):
/// it is not stored, so the commands refuse to save it.
/// </summary>
public class TransientCustomerEditState : CustomerEditState
{
    public TransientCustomerEditState(CustomerEdit data) : base(data)
    {
        CanBeSaved = false;
    }
}
