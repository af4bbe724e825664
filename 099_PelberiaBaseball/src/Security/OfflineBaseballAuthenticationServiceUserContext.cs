/*
 * Replaces the shared IUserContext's Current with a new UserProfile on each Set call, which drops
 * any previous profile. One overload takes the app's User with an optional team, and the other
 * takes a LanvaLix.Security.User. HasCurrent reports whether a profile is set. The context is
 * passed in through the constructor and is not created here.
 */
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Model;
using Pelberia.Data;
using LanvaLix.Sport;
using IUserContext = Pelberia.Baseball.Data.Offline.IUserContext;

namespace Pelberia.Baseball.Security;

/// <summary>
/// Helper class that encapsulates a common pattern of setting the current user and team upon successful authentication.
/// </summary>
public sealed class OfflineBaseballAuthenticationServiceUserContext : IOfflineBaseballAuthenticationServiceUserContext
{
    #region Fields

    private readonly IUserContext _userContext;

    #endregion Fields

    #region Constructors

    public OfflineBaseballAuthenticationServiceUserContext(IUserContext userContext)
    {
        _userContext = userContext;
    }

    #endregion Constructors

    #region Properties

    public bool HasCurrent => _userContext.Current is not null;

    #endregion Properties

    #region --> Public

    /// <summary>
    /// Passing no team still creates a profile, built with a null team.
    /// </summary>
    public void Set(User user, Team team = null)
    {
        _userContext.Current = new UserProfile(user, team);
    }

    public void Set(LanvaLix.Security.User user)
    {
        _userContext.Current = new UserProfile(user);
    }

    #endregion --> Public
}
