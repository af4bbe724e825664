using LanvaLix.Editor;

namespace Pelberia.Data;

/// <summary>
/// Client state of an edit.
/// </summary>
public class CustomerEditState : ModelState<CustomerEdit>
{
    public CustomerEditState(CustomerEdit data) : base(data)
    {
    }
}
