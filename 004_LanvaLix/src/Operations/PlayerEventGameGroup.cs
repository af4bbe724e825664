/*
 * Groups a player's events for one game. It holds the game's ids and teams, whether the player was
 * on the home side, the league, the venue-local and UTC dates, the player's game id, the starting
 * position, an event number, and the event list, typed as any EventGroup subclass.
 * PlayerEventSummary pairs a player of any Player subclass with a TimeSpan of operation timing.
 */
using System.Collections.Generic;
using LanvaLix.Sport;
using System;

namespace LanvaLix.Operations
{
    public class PlayerEventGameGroup<EventGroupType> where EventGroupType : EventGroup
    {
        public string GameId { get; set; }

        public uint GameIid { get; set; }

        public string GameAwayTeam { get; set; }

        public string GameHomeTeam { get; set; }

        public bool PlayerIsHome { get; set; }

        public string League { get; set; }

        /// <summary>
        /// date in the local time of the time zone where the Venue is located
        /// </summary>
        public DateTime GameDate { get; set; }

        /// <summary>
        /// date in UTC
        /// </summary>
        public DateTime GameUtc { get; set; }

        public string GamePlayerId { get; set; }

        public string StartingPosition { get; set; }

        public int EventNum { get; set; }

        public IList<EventGroupType> Events { get; set; }
    }

    public class EventGroup
    {
        public string EventId { get; set; }

        public string EventType { get; set; }

        public string EventName { get; set; }
    }

    public class PlayerEventSummary<T> : ApiEntity where T : Player
    {
        public T Player { get; set; }

        public TimeSpan OperationPerfStats { get; set; }
    }
}
