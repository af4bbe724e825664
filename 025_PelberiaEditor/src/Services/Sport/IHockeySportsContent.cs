/*
 * Combines shared sports content with the game clock and result parts and adds nullable hockey
 * fields. Unlike basketball, it has no score sets or enabled flag.
 */
using LanvaLix.Sport;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Services.Sport
{
    public interface IHockeySportsContent : ISportsContent,
                                            IPlaylistViewColumnSelectorSource,
                                            IGameClockSportsContent,
                                            IResultSportsContent
    {
        DateTime? Date { get; }
        string? Description { get; }
        GameRef? Game { get; }
        string? GameTeams { get; }
        string? GameDescription { get; }
        string? Player { get; }
        string? Team { get; }
    }
}
