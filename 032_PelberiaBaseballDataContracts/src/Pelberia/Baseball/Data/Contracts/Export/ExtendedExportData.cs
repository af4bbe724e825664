/*
 * Keeps export state in one lazily created, process-wide instance: the game's owner team id, the
 * away and home team owner ids, and a player-to-owner-team map. Each MapPlayersWithOwners call
 * replaces the whole map, so GetOwnerTeamId answers from the roster mapped most recently. Before
 * any mapping it returns null.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Common.Equality;

namespace Pelberia.Baseball.Data.Contracts.Export
{
    public class ExtendedExportData
    {
        private static ExtendedExportData _instance = null;

        private ExtendedExportData()
        {
        }

        public static ExtendedExportData Instance => _instance ?? (_instance = new ExtendedExportData());

        public string GameOwnerTeamId { get; private set; }
        public string AwayTeamOwnerId { get; private set; }
        public string HomeTeamOwnerId { get; private set; }
        private Dictionary<string, string> PlayerOwnerIds { get; set; }

        public void SetGameOwnerTeamId(string gameOwnerTeamId)
        {
            this.GameOwnerTeamId = gameOwnerTeamId;
        }

        public void SetTeamOwnerIds(string awayTeamOwnerId, string homeTeamOwnerId)
        {
            this.AwayTeamOwnerId = awayTeamOwnerId;
            this.HomeTeamOwnerId = homeTeamOwnerId;
        }

        public void MapPlayersWithOwners(IEnumerable<BatballGamePlayer> gamePlayers)
        {
            // The key is the player's Id, and the value is the team of the player's own Owner. A
            // roster that lists the same player id twice makes ToDictionary throw.
            PlayerOwnerIds = gamePlayers.ToDictionary(gp => gp.Player.Id, gp => gp.Player?.Owner?.Team?.Id);
        }

        public void MapPlayersWithOwners(IEnumerable<PracticeSessionPlayer> gamePlayers)
        {
            // Players sharing an id collapse to one entry before the map is built. Here the owner
            // team comes from the session player's Owner, not from Player.Owner.
            PlayerOwnerIds = gamePlayers.Distinct(new FuncValueEqualityComparer<PracticeSessionPlayer, string>(p => p.Player.Id)).ToDictionary(p => p.Player.Id, p => p.Owner?.Team?.Id);
        }

        public string GetOwnerTeamId(string playerId)
        {
            if (this.PlayerOwnerIds == null)
                return null;

            // A blank or unmapped player id gives null, and so does a mapped player who has no
            // owner team.
            if (!string.IsNullOrWhiteSpace(playerId) && this.PlayerOwnerIds.TryGetValue(playerId, out var ownerId))
                return ownerId;

            return null;
        }
    }
}
