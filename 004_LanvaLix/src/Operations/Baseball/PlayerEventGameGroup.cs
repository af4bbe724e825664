/*
 * Binds the generic per-game event grouping to the baseball EventGroup.
 */
namespace LanvaLix.Operations.Baseball;

public class PlayerEventGameGroup : Operations.PlayerEventGameGroup<EventGroup>;
