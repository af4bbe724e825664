/*
 * Combines the shared sports content contract with the clock, score set, enabled and result parts.
 * It adds nullable basketball fields such as date, description, game, teams, player and team.
 * Every added field is nullable, so an unset value reads as null.
 */
using Pelberia.Editor.Model;
using LanvaLix.Sport;
using System;

namespace Pelberia.Editor.Services.Sport
{
    public interface IBasketballSportsContent : ISportsContent,
                                                IPlaylistViewColumnSelectorSource,
                                                IGameClockSportsContent,
                                                IGameScoreSportsContent,
                                                IEnabledSportsContent,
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
