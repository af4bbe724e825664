using System;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Data.Offline;

namespace Pelberia.Baseball.App.Services;

/// <summary>
/// Adapts the application IUserContext to IScoutingUserContext.
/// This bridges Synergy.Data.IUserContext to Core's IScoutingUserContext
/// without requiring Core (the testable layer) to reference Synergy.Data.
/// </summary>
public sealed class ScoutingUserContextAdapter : IScoutingUserContext
{
    private readonly IUserContext _userContext;

    public ScoutingUserContextAdapter(IUserContext userContext)
    {
        // A null context is rejected here so the ID properties below need no null check on the
        // field.
        _userContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
    }

    /// <summary>
    /// With no current user, both IDs are EntityId.Empty rather than null, so callers test for
    /// empty.
    /// </summary>
    public EntityId ConferenceId =>
        _userContext.Current?.ConferenceId ?? EntityId.Empty;

    public EntityId LeagueId =>
        _userContext.Current?.LeagueId ?? EntityId.Empty;
}
