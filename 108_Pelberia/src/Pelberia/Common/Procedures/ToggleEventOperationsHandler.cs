/*
 * Enables or disables event configurations, each addressed by a single event id or by an event
 * group id, as one procedure action. InvokeAction stores the player and the entry list, then
 * completes at once, or, when progress drives the action, leaves completion to UpdateProgress once
 * it reaches the fire value. Complete resolves each entry to its events and asks the player to
 * enable or disable each one. It awaits those tasks one at a time or all together, depending on a
 * versioned procedure behaviour, and then resolves the handler's completion source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ToggleEventOperationsHandler : BaseConfigurationActionHandler
    {
        public ToggleEventConfigurationsAction Configuration;

        private ProcedurePlayer _procedurePlayer;
        private List<ToggleEventEntry> _toggleEventEntries;
        /// <summary>
        /// Keeps UpdateProgress from calling Complete more than once.
        /// </summary>
        private bool _progressActionFired;

        public ToggleEventOperationsHandler(ToggleEventConfigurationsAction configuration) : base(configuration)
        {
            Configuration = configuration;
        }
        
        protected override async Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            _procedurePlayer = procedurePlayer;
            _toggleEventEntries = Configuration.Events;
            // In progress mode the completion source stays unresolved until UpdateProgress fires.
            if (UseProgress)
            {
                return;
            }

            Complete();
        }

        /// <summary>
        /// Callers don't await this; the only result is the TaskCompletionSource being set at the
        /// end.
        /// </summary>
        private async void Complete()
        {
            bool executeInParallel = ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.ExecuteToggleEventsInParallel, _procedurePlayer);
            var tasks = new List<Task>();
            foreach (ToggleEventEntry entry in _toggleEventEntries ?? new List<ToggleEventEntry>())
            {
                if (entry == null) continue;
                var configs = GetEventConfigurations(entry.EventOrEventGroupId);
                foreach (EventConfiguration eventConfig in configs)
                {
                    if (eventConfig == null) continue;
                    if (entry.Enabled)
                    {
                        tasks.Add(_procedurePlayer.EnableEventConfiguration(eventConfig.UID));
                    }
                    else
                    {
                        tasks.Add(_procedurePlayer.DisableEventConfiguration(eventConfig.UID));
                    }

                    // In sequential mode each enable or disable call is awaited before the next
                    // starts, so a group of three events becomes three separate waits.
                    if (!executeInParallel)
                    {
                        await Task.WhenAll(tasks);
                        tasks.Clear();
                    }
                }
            }

            if (executeInParallel)
            {
                await Task.WhenAll(tasks);
            }
            
            TaskCompletionSource.SetResult(true);
        }

        /// <summary>
        /// The id is tried as a single event first and then as a group; a null, empty or unknown id
        /// yields an empty list, so the entry is skipped.
        /// </summary>
        private List<EventConfiguration> GetEventConfigurations(string eventOrEventGroupId)
        {
            if (string.IsNullOrEmpty(eventOrEventGroupId)) return new List<EventConfiguration>();
            var eventConfig = _procedurePlayer.GetEventConfigurationById(eventOrEventGroupId);
            if (eventConfig != null)
            {
                return new List<EventConfiguration> {eventConfig};
            }

            var eventGroup = _procedurePlayer.GetEventGroupById(eventOrEventGroupId);
            if (eventGroup != null)
            {
                return eventGroup.Events.ToList();
            }
            
            return new List<EventConfiguration>();
        }

        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            // Without a fire value this method never calls Complete.
            if (Configuration.OnProgressFireValue.HasValue && progress >= Configuration.OnProgressFireValue.Value &&
                !_progressActionFired)
            {
                Complete();
                _progressActionFired = true;
            }
        }

        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            Debug.LogWarning("SilentExecute for ToggleEventConfiguration not really implemented");
            return null;
        }
    }
}
