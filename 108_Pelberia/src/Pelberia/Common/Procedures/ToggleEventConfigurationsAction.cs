/*
 * Declares the "Toggle Event" procedure action, which names events or event groups to switch on or
 * off. It points to ToggleEventOperationsHandler and never loops. Two older string lists are kept
 * but hidden from the editor and marked obsolete. The current Events list holds ToggleEventEntry
 * items, each pairing an id with the desired enabled state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    [JsonEditor.DisplayTitle("Toggle Event", "ToggleEvent")]
    public class ToggleEventConfigurationsAction : ConfigurationAction
    {
        public override ConfigurationActionType Type => ConfigurationActionType.ToggleEventConfigurations;

        public override System.Type GetHandler()
        {
             return typeof(ToggleEventOperationsHandler);
        }
        
        public override bool HasLoop()
        {
            return false;
        }
        
        [Tooltip("Choose events to enable.")]
        [JsonEditor.HideInEditor]
        [Obsolete("Use EventConfigurations instead")]
        public List<string> Enable = new List<string>();
        
        [Tooltip("Choose events to disable")]
        [JsonEditor.HideInEditor]
        [Obsolete("Use EventConfigurations instead")]
        public List<string> Disable = new List<string>();
        
        
        [Tooltip("Choose events to enable and/or disable")]
        public List<ToggleEventEntry> Events = new List<ToggleEventEntry>();
    }

    /// <summary>
    /// A single toggle. Enabled defaults to true, so a new entry turns its event or group on unless
    /// it is changed.
    /// </summary>
    public class ToggleEventEntry
    {
        [Tooltip("Select a single event or an entire event group to be enabled or disabled")]
        public string EventOrEventGroupId;

        public bool Enabled = true;
    }
}
