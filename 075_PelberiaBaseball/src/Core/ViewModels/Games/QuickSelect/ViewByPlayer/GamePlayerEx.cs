/*
 * Selects a player's at-bats for a quick-select filter. The Pitcher and Hitter filters scan every
 * at-bat in the player's game for a pitch where the player holds that shift. The other filters
 * return collections stored on the player. A null player yields null, and an unlisted filter value
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Core.ViewModels.Games.QuickSelect.ViewByPlayer;

public static class GamePlayerEx
{
    public static IEnumerable<AtBat>? AtBatsByFilterType(this GamePlayer? player, QuickSelectFilterType filterType)
    {
        switch (filterType)
        {
            case QuickSelectFilterType.Pitcher:
                // The Where query is deferred, so the scan runs on enumeration; one matching pitch
                // is enough to include the at-bat.
                return player?.GameTeam.Game.AtBats.Where(a => a.Pitches.Any(p => p.PitcherShift.GamePlayer == player));
            case QuickSelectFilterType.Hitter:
                return player?.GameTeam.Game.AtBats.Where(a => a.Pitches.Any(p => p.BatterShift.GamePlayer == player));
            case QuickSelectFilterType.Fielder:
                return player?.AtBatsAsFielder;
            case QuickSelectFilterType.Baserunner:
                return player?.AtBatsAsBaserunner;
            case QuickSelectFilterType.Catcher:
                return player?.AtBatsAsCatcher;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
