namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Can be used to decide what exactly an operation which has main operation actions should be doing.
    /// In addition, it can be used to block anything but that operation from happening.
    /// </summary>
    public enum OperationPhase
    {
        /// <summary>
        /// Values follow the order in which an operation runs, from enter actions through the main
        /// operation to exit actions.
        /// </summary>
        None,
        OnEnterActions,
        MainOperationStarting,
        MainOperationReady,
        MainOperationEditing,
        MainOperationFinishing,
        OnExitActions,
        Done,
        // A state address before or after the operation: the phases it starts and ends in.
        PreValidation = None,
        Performed = Done
    }
}
