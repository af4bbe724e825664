namespace Pelberia.Editor.Services.Interfaces
{
    /// <summary>
    /// Service for detecting if any user input (keyboard, mouse clicks, mouse wheel, or mouse movement)
    /// has occurred within a specified timeout window.
    /// </summary>
    public interface IUserActivityDetectionService
    {
        /// <summary>
        /// Gets true if the user has interacted with the machine in any tracked way
        /// (key presses, mouse clicks, mouse wheel, mouse movement) within the
        /// timeout window.
        /// </summary>
        bool IsUserActive { get; }       
    }
}
