namespace Pelberia.Editor.ViewModel.Panels
{
    /// <summary>
    /// Interface for a pane that has the option to select a clip/row(s)/(some)thing.
    /// </summary>
    public interface IPanelWithSelection
    {
        /// <summary>
        /// Whether the panel has a valid selection.
        /// </summary>
        bool HasSelection { get; }
    }
}
