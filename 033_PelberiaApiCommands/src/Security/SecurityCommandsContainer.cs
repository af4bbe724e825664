namespace Pelberia.Api.Commands.Security
{
    public class SecurityCommandsContainer : ISecurityCommandsContainer
    {
        public IPermissionsCommands Permissions { get; }
        public IPermissionGroupsCommands PermissionGroups { get; }
        public IFingerprintsCommands Fingerprints { get; }
        public IUsersCommands Users { get; }
        public IExternalRefreshTokensCommands ExternalRefreshTokens { get; }
        public ISessionCommands Sessions { get; }

        public SecurityCommandsContainer(
            IPermissionsCommands permissions,
            IPermissionGroupsCommands permissionGroups,
            IFingerprintsCommands fingerprints,
            IUsersCommands users,
            IExternalRefreshTokensCommands externalRefreshTokens,
            ISessionCommands sessions)
        {
            this.Permissions = permissions;
            this.PermissionGroups = permissionGroups;
            this.Fingerprints = fingerprints;
            this.Users = users;
            this.ExternalRefreshTokens = externalRefreshTokens;
            this.Sessions = sessions;
        }
    }
}
