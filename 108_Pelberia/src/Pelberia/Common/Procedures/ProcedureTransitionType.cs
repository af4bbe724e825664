namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Network networkTransitionInformation send with each change/event
    /// from user to user. Additionally each user performs his
    /// own local changes using the same meaning.
    /// </summary>
    public enum ProcedureTransitionType
    {
        /// <summary>
        /// Sent over the network, so the numeric values must stay as listed.
        /// </summary>
        None,                  // 0
        Play,                  // 1
        Reset,                 // 2
        UserComplete,          // 3
        Next,                  // 4
        Previous,              // 5
        Jump,                  // 6
        JumpFromEditor,        // 7
        Lock,                  // 8
        Unlock,                // 9
        DetailedEdit,          // 10
        ResetToLanguage,       // 11
        DelayAnimation,        // 12
    }
}
