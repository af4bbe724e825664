using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataFilters.Persistance;
/// <summary>
/// DisplayMode is kept because, when a team is picked, the settings used later are not yet known,
/// so the chosen member's mode must be restored.
/// </summary>
public class PlayerFilterSelectionState : PlayerFilterSelectionStateBase
{
    public PlayerFilterType PlayerType { get; set; }
    // need to serialize since if we select team we do not know which Settings in it will be used later. So
    //if team member selected we need to restore it
    public DisplayMode DisplayMode { get; set; }
    public string? Name { get; set; }
}

/// <summary>
/// Shared ids for league, season, team and player. TeamPlayersIds lists team members when a team is
/// selected.
/// </summary>
public class PlayerFilterSelectionStateBase
{
    public EntityId League { get; set; }
    public EntityId Season { get; set; }
    public EntityId Team { get; set; }
    public EntityId Player { get; set; }
    public EntityId[]? TeamPlayersIds { get; set; }
}
