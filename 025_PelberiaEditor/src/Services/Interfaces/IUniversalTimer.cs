namespace Pelberia.Editor.Services.Interfaces
{
    /// <summary>
    /// Provides a cross-platform, unified timer abstraction.
    /// </summary>
    public interface IUniversalTimer
    {
        /// <summary>
        /// Gets or sets the interval at which the timer fires.
        /// </summary>
        TimeSpan Interval { get; set; }

        /// <summary>
        /// Gets a value indicating whether the timer is currently running.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Occurs when the timer interval has elapsed. If the underlying platform executes
        /// on a background thread, this event is marshaled back to the dispatcher/UI thread.
        /// </summary>
        event EventHandler? Tick;

        /// <summary>
        /// Starts the timer.
        /// </summary>
        void Start(bool invokeOnStart = false);

        /// <summary>
        /// Stops the timer.
        /// </summary>
        void Stop();
    }    
}
