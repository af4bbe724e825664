namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Can be used to decide what exactly a remote support step should be doing.
    /// In addition, it can be used to block anything but that event from happening.
    /// </summary>
    public enum StepPhase
    {
        /// <summary>
        /// Values follow the order in which a remote support step runs.
        /// </summary>
        None,
        GuidanceShown,
        EventOperations,
        EventAfterActions,
        Done,
    }
}
