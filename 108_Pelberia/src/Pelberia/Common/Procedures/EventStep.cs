/*
 * Describes one step inside an event: the operations the user must perform and the actions run
 * once the step is done. Both lists start empty.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Event step")]
    public class EventStep
    {
        [NotSearchable]
        [HideNullOption]
        public string ID;

        /// <summary>
        /// Each entry is an Operation subclass, and its JSON Type tag names the concrete class.
        /// </summary>
        [DisplayTitle("Operation")]
        [HideNullOption]
        [ChildAddLabel("Operation", "Select operation")]
        [UnityEngine.Tooltip("Operation that the user must perform to complete the event step")]
        public List<Operation> Operations = new List<Operation>();

        [DisplayTitle("Actions after")]
        [UnityEngine.Tooltip("Actions that are automatically performed when this step is done")]
        [ChildAddLabel("Action after", "Add an action after this operation")]
        [HideNullOption]
        public List<ConfigurationAction> AfterActions =
            new List<ConfigurationAction>();
    }
}
