namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// An item that can be set as an important alert item.
/// </summary>
public interface IItemWithAlert
{
    /// <summary>
    /// Whether this item is an alert item or not.
    /// </summary>
    public bool IsAlert { get; set; }
}
