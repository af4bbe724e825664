/*
 * A single procedure step: identifiers, two optional tri-state flags and its list of operations.
 * ToString formats these for logging.
 */
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class Step
    {
        [NotSearchable]
        [HideNullOption]
        public string ID;

        [PreventEdit]
        [HideNullOption]
        [CustomReadOnly(CustomReadOnlyFormat.None)]
        public string UID;

        /// <summary>
        /// Nullable so a step can leave the flag unset. The attribute supplies editor labels for
        /// true and false.
        /// </summary>
        [BoolDefaults(true, false, "True", "False")]
        public bool? MustCompleteVoiceGuidance;

        [Tooltip("If on, the following list of operations must be completed \"at the same time\", meaning that they must all satisfy their \"ready to complete\" condition at the same time.\n For example, a MoveTo operation requires that the user stays at a certain location, and a Press operation requires that the user holds the button for a second.\nWhen \"Coordinate Operations\" is on, the MoveTo and the Press will be completed together.")]
        [DisplayTitle("Coordinate Operations", null)]
        [BoolDefaults(true, false, "True", "False")]
        public bool? CombineOperations;

        [ChildAddLabel("Operation", "Add an operation to the step")]
        [HideNullOption]
        public List<Operation> Operations = new List<Operation>();

        public override string ToString()
        {
            // A null ID, UID or flag is printed as NULL, so log lines keep a fixed shape.
            return $"Step UID {UID ?? "NULL"} ID {ID ?? "NULL"} MustComp {MustCompleteVoiceGuidance?.ToString() ?? "NULL"} Ops {Operations.ToStringList()}";
        }
    }
}
