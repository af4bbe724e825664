namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// A workspace the signed-in user may join, with the user's role in it (from the backend's
    /// user access response).
    /// </summary>
    public class WorkspaceAccess
    {
        public string OrganizationId;
        public string WorkspaceId;
        public string WorkspaceDisplayName;
        public SynergyRole Role;
        public bool IsBuilder;
        /// <summary>
        /// A space joined right after the workspace is selected; empty for none.
        /// </summary>
        public string AutoJoinSpace;
        public bool StartInTraining;
        /// <summary>
        /// The workspace's LMS mode as the backend names it (e.g. "ENABLED_ALLOW_PIN_CANCEL"); null
        /// when it has none.
        /// </summary>
        public string Lms;
    }
}
