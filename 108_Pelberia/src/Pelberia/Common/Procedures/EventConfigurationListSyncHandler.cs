/*
 * Registers a handler for lists of EventConfiguration that adds nothing beyond the base
 * TypeSyncHandler behaviour.
 */
using RTG;
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class EventConfigurationListSyncHandler : TypeSyncHandler<List<EventConfiguration>>
    {
        public EventConfigurationListSyncHandler(ProcedureEditViewSync sync) : base(sync) { }
    }
}
