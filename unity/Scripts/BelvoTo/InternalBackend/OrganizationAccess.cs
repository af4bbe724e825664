namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// An organisation of the signed-in user with the workspaces the user may join in it.
    /// </summary>
    public class OrganizationAccess
    {
        public string OrganizationId;
        public string OrganizationName;
        public WorkspaceAccess[] Workspaces;
    }
}
