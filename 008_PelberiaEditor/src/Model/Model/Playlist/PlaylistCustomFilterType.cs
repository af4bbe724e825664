/*
 * Playlist filter choices, where the members after Segment are aliases that share values with
 * earlier members.
 */
namespace Pelberia.Editor.Model.Model.Playlist;

public enum PlaylistCustomFilterType
{
    None,
    TagsAll,
    TagsExcludingTeamsAndPlayers,
    TagsSportExcludingPlayTypesAndPlayCalls,
    TagsPlayersOnly,
    TagsTeamsOnly,
    TagsNonSportExcludingPlayTypesAndPlayCalls,
    Flags,
    TagsPlayType,
    TagsPlayCall,
    TagsUserTagCategory,
    Segment,
    /// <summary>
    /// Each alias has the same value as its target, so Default and Simple equal None (0) and Tags
    /// equals TagsAll. A switch cannot list both an alias and its target, and ToString may return
    /// either name.
    /// </summary>
    Default = None,
    Simple = None,
    AllTags = TagsAll,
    Tags = TagsAll,
    EventTag = TagsExcludingTeamsAndPlayers,
    SynergyEventTag = TagsSportExcludingPlayTypesAndPlayCalls,
    PelberiaEventTag = TagsSportExcludingPlayTypesAndPlayCalls,
    PlayersOnly = TagsPlayersOnly,
    TeamsOnly = TagsTeamsOnly,
    UserEventTag = TagsNonSportExcludingPlayTypesAndPlayCalls,
    PlayType = TagsPlayType,
    PlayCall = TagsPlayCall,
    UserTagCategory = TagsUserTagCategory
}
