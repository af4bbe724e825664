/*
 * Closes the generic PlayByPlay base over string, declaring no members of its own.
 */
namespace LanvaLix.Sport;

public class HockeyPlayByPlay : PlayByPlay<string>;
