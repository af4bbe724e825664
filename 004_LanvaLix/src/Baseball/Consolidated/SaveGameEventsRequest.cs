/*
 * Defines two request shapes for saving a game's events in one call: lists of events to update and
 * insert, and a list of ids to delete. The Phase2 form updates with Phase2 entities but still
 * inserts full entities.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaLix.Baseball.Consolidated
{
    public class SaveGameEventsPhase2Request
    {
        public List<BaseballEventEntityPhase2> EventsToUpdate { get; set; }
        public List<BaseballEventEntity> EventsToInsert { get; set; }
        public List<string> EventIdsToDelete { get; set; }
    }

    public class SaveGameEventsRequest
    {
        public List<BaseballEventEntity> EventsToUpdate { get; set; }
        public List<BaseballEventEntity> EventsToInsert { get; set; }
        public List<string> EventIdsToDelete { get; set; }
    }
}
