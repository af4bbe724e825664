/*
 * One game found by a basketball search: game id, home and away teams, league, season and date.
 */
using System;

#pragma warning disable 1591

namespace LanvaLix.Basketball
{
    public class SearchBasketballGameResult
    {
        public string GameId { get; set; }
        public Sport.TeamRef HomeTeam { get; set; }
        public Sport.TeamRef AwayTeam { get; set; }
        public MonikerRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public DateTime Date { get; set; }
    }
}
