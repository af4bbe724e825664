/*
 * Reports what a publish step changed: a count of updated at-bats and actions, and a count of
 * updated events for each event type, both fixed at construction.
 */
using Newtonsoft.Json;
using LanvaLix.Baseball.Practice;
using System.Collections.Generic;

namespace LanvaLix.Baseball.Consolidated
{
    public class PublishResult
    {
        public PublishResult(
                int updatedAtbatsAndActions,
                IDictionary<Baseball.Consolidated.Source.EventType, int> updatedEvents)
        {
            UpdatedAtbatsAndActions = updatedAtbatsAndActions;
            // The constructor keeps the dictionary reference as passed, without copying it or
            // checking it for null.
            UpdatedEvents = updatedEvents;
        }

        public IDictionary<Baseball.Consolidated.Source.EventType, int> UpdatedEvents { get; }

        public int UpdatedAtbatsAndActions { get; }
    }
}
