/*
 * Removes placeholder players from player and box score report rows before they are used further.
 * Each overload drops rows with no player, copies the row's ids into a model Player and keeps only
 * those whose IsFakePlayer check is false. Filtering is lazy, so rows are checked only when the
 * result is enumerated.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Linq;
using Player = Pelberia.Baseball.Model.Games.Player;
using FieldPosition = Pelberia.Baseball.Model.Games.FieldPosition;
using Hand = Pelberia.Baseball.Model.Games.Hand;

namespace Pelberia.Baseball.Data.Provider.Web
{
    internal static class Extensions

    {
        /// <summary>
        /// Builds a full model Player from the report item, carrying over only the player id, sport
        /// id and names; hands, position and the other values are set to unknown, zero or null.
        /// </summary>
        internal static IEnumerable<EventPlayerReport<BaseballPlayer>> FilterOutFakePlayers(this IEnumerable<EventPlayerReport<BaseballPlayer>> players)
        {
            return players.Where(p =>
            {
                // Rows without a player item cannot be checked and are dropped rather than kept.
                if (p.Item is null) return false;

                var player = new Player(new EntityId(p.Item.Id, p.Item.Iid),
                    new EntityId(p.Item.Sport.Id, p.Item.Sport.Iid),
                    p.Item.FirstName,
                    p.Item.LastName,
                    Hand.Unknown,
                    Hand.Unknown,
                    null,
                    0,
                    0,
                    null,
                    null,
                    null,
                    null,
                    FieldPosition.Unknown,
                    null);

                return !player.IsFakePlayer();
            });
        }

        /// <summary>
        /// Box score rows with no player are dropped as well as rows of placeholder players; the
        /// fake-player check reads only the player id.
        /// </summary>
        internal static IEnumerable<LanvaLix.Baseball.Consolidated.Reports.EventBoxscoreReportResult> FilterOutFakePlayers(this IEnumerable<LanvaLix.Baseball.Consolidated.Reports.EventBoxscoreReportResult> rows)
        {
            return rows.Where(r => r.Player is not null && !new Player(new EntityId(r.Player.Id, r.Player.Iid), default).IsFakePlayer());
        }
    }
}
