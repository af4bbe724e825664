namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Can be used to decide what exactly an event, as returned from a detection trigger, should be doing.
    /// In addition, it can be used to block anything but that event from happening.
    /// </summary>
    public enum EventPhase
    {
        /// <summary>
        /// Values follow the order in which an event runs.
        /// </summary>
        None,
        OnEnterActions,
        Step,
        OnExitActions,
        Done
    }
}
