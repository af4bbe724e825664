/*
 * Names the one-off internal interventions, such as resetting default hotkeys or changing a cache
 * setting.
 */
namespace Pelberia.Editor.Model.Configuration;

public enum InternalInterventionKind
{
    TestingInternalIntervention,
    RemoveRightBracketFromSetTrimOut,
    SetClearCacheAfterDays,
    PlaylistHideInOutPoints,
    PlaylistShowInOutPoints,
    ResetDefaultHotkeys
}
