/*
 * Gives a caller one dependency from which every security command set is reached; each property
 * only returns a command set and has no setter.
 */
namespace Pelberia.Api.Commands.Security
{
    /// <summary>
    /// The security command sets behind one object.
    /// </summary>
    public interface ISecurityCommandsContainer
    {
        IPermissionsCommands Permissions { get; }
        IPermissionGroupsCommands PermissionGroups { get; }
        IFingerprintsCommands Fingerprints { get; }
        IUsersCommands Users { get; }
        IExternalRefreshTokensCommands ExternalRefreshTokens { get; }
        ISessionCommands Sessions { get; }
    }
}
