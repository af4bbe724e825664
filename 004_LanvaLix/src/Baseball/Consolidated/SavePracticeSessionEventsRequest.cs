/*
 * Uses the same update, insert and delete-by-id shape as the game request but carries practice
 * events; each list is null until set.
 */
using LanvaLix.Baseball.Practice;
using System.Collections.Generic;

namespace LanvaLix.Baseball.Consolidated
{
    public class SavePracticeSessionEventsRequest
    {
        public List<PracticeEventEntity> EventsToUpdate { get; set; }
        public List<PracticeEventEntity> EventsToInsert { get; set; }
        public List<string> EventIdsToDelete { get; set; }
    }
}
