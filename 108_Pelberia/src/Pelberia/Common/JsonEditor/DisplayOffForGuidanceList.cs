/*
 * Display claimed for HighlightOverrideSettings only when no relevant overrides are found for the
 * path entry two places back. It logs the overrides it found and adds nothing to search.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Procedures;
using UnityEngine;


namespace Pelberia.Common.JsonEditor
{
    public class DisplayOffForGuidanceList : DisplayBase
    {

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (type != typeof(HighlightOverrideSettings))
            {
                return false;
            }

            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }
            // Needs at least two path entries.
            var relevantOverrides = OperationActionBase.GetRelevantOverrides(parentPrefix[parentPrefix.Count - 2]);
            Debug.Log("Found relevant overrides: "+relevantOverrides.ToStringList());
            // When pretty printing lists we have to test collection as well as value
            if (relevantOverrides is { Count: > 0 })
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds nothing, not even the base search text.
        /// </summary>
        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
        {
        }
    }
}
