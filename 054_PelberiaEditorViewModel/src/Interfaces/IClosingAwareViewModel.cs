namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// View Model that needs to do an async operation when the window is closing, should implement this interface.
    /// </summary>
    public interface IClosingAwareViewModel
    {
        /// <summary>
        /// Returning false cancels the window close.
        /// </summary>
        Task<bool> GetClosingTask();
    }
}
