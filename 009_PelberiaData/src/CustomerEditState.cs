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

    /// <summary>
    /// False marks an edit that the commands refuse to save.
    /// </summary>
    public bool CanBeSaved { get; set; } = true;
}
