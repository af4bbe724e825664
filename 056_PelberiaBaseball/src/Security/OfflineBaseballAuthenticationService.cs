/*
 * Extends the base login with an offline fallback backed by a local database. The constructor
 * wraps the web authentication service in OfflineAuthenticationService, so the inherited Offline
 * property toggles that wrapper. Login either reuses the stored local user directly or runs the
 * web login. It drops to offline mode when that login throws InvalidOperationException on a
 * remember-me attempt. The overrides read the me user and team from the web or the local store,
 * copy web results into the local store, and record them in the shared user context.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Common.Security;
using Pelberia.Client;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Security;

public sealed class OfflineBaseballAuthenticationService : BaseballAuthenticationService
{
    private readonly ISecurityDataProvider _usersProvider;
    private readonly ITeamDataProvider _teamsProvider;
    private readonly IOfflineBaseballAuthenticationServiceUserContext _userContext;

    public OfflineBaseballAuthenticationService(
        IAuthenticationService webAuthentication,
        ISynergyClient webClient,
        ISecurityDataProvider userDataProvider,
        ITeamDataProvider teamsProvider,
        IOfflineBaseballAuthenticationServiceUserContext userContext)
        : base(new OfflineAuthenticationService(webAuthentication), webClient)
    {
        _usersProvider = userDataProvider;
        _teamsProvider = teamsProvider;
        _userContext = userContext;
    }

    public override async Task<(Model.User user, bool offline)> Login(bool rememberMe, bool forceOnline = false)
    {
        // This shortcut is taken only when already offline, not forced online and a current user
        // is known. A failure inside it throws out of Login instead of falling through to the web
        // login.
        if (this.Offline && !forceOnline && _userContext.HasCurrent)
        {
            var offlineUser = await this.InitializeAfterLogin(true);

            if (offlineUser != null)
            {
                return (offlineUser, true);
            }
        }

        bool offline;

        try
        {
            if (!await _authenticationService.Login(rememberMe))
            {
                throw new LoginFailedException(_authenticationService.Error, null);
            }

            offline = false;
        }
        catch (InvalidOperationException ex) when (!rememberMe || forceOnline)
        {
            // If we are trying to force online then the application already failed to log in in offline mode.
            throw new LoginFailedException(_authenticationService.Error, ex);
        }
        catch (InvalidOperationException)
        {
            // Example: rememberMe is true, forceOnline is false and the inner login throws
            // InvalidOperationException. The user is then read from the local database and must be
            // an administrator, as InitializeAfterLogin enforces.
            offline = true;
        }

        var user = await this.InitializeAfterLogin(offline);

        return (user, offline);
    }

    protected override async Task<LanvaLix.Security.User> GetMeUser(bool offline)
    {
        if (offline)
        {
            try
            {
                return await _usersProvider.Local.GetMeUser();
            }
            catch (Exception ex)
            {
                // Every local read failure becomes a LoginFailedException, and the original error
                // survives only in the log.
                this.LogWarning("Authentication", ex, "Failed to retrieve offline GetMeUser from local database.");
                throw new LoginFailedException();
            }
        }
        else
        {
            // Try to prefetch the me user so we can save it to the local database.
            LanvaLix.Security.User? result = null;

            try
            {
                result = await _usersProvider.Web.GetMeUser();
            }
            catch (Exception ex)
            {
                this.LogWarning("Authentication", ex, "Failed to retrieve GetMeUser from cloud.");
            }

            if (result is null)
            {
                throw new LoginFailedException();
            }

            // The user's own local database keeps him, also when a stored offline account's profile
            // is current (another account's store must not take his record).
            _userContext.Set(result);

            try
            {
                await _usersProvider.Local.SaveMeUser(result);
            }
            catch (Exception ex)
            {
                this.LogWarning("Authentication", ex, "Failed to save logged-in user to local database.");
                // Authentication already succeeded against the web API. Do not fail the login flow
                // because the local cache could not be updated.
            }

            return result;
        }
    }

    protected override async Task<Model.User> InitializeAfterLogin(bool offline)
    {
        Model.User? result = await base.InitializeAfterLogin(offline);

        if (result is null)
            throw new LoginFailedException();

        // Offline login is limited to administrators. Any other role fails even when a local me
        // user exists.
        if (offline && result.Role != Model.UserRole.Administrator)
            throw new LoginFailedException();

        var team = await this.LoadUserTeamAsync(result.TeamId.Id, offline);

        // Without a team the context is not updated here, although an online login has already
        // stored the web user in GetMeUser.
        if (team is not null)
            _userContext.Set(result, team);

        return result;
    }

    private async Task<Team?> LoadUserTeamAsync(string teamId, bool offline)
    {
        // A blank team id skips the lookup and yields no team, which the login tolerates.
        if (String.IsNullOrWhiteSpace(teamId))
        {
            return null;
        }

        try
        {
            var team = offline
                ? await _teamsProvider.Local.GetById(teamId)
                : await _teamsProvider.Web.GetById(teamId);

            // The fetched web team is written to the local store so that a later offline login can
            // find it.
            if (!offline)
                await _teamsProvider.Local.Update([team]);

            return team;
        }
        catch (Exception ex)
        {
            // Any load failure is logged and swallowed, and the login goes on without a team.
            this.LogWarning("Authentication", ex, "Failed to load team " + teamId + " for telemetry user context.");
            return null;
        }
    }
}
