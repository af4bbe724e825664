namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Used together with AssignIDIfMissing for ProcedureMigrater
    /// </summary>
    public enum IDClass
    {
        /// <summary>
        /// The prefix letters label which kind of item an ID belongs to.
        /// </summary>
        F_File,
        I_Instance,
        E_Event,
        O_Operation,
        G_EventGroup,
        /// <summary>
        /// Counts the classes above, so new classes go before it.
        /// </summary>
        Max,
    }
}
