/*
 * Display claimed for a bool field when the base checks pass and the last path entry is not among
 * the overrides returned for the entry four places back. It adds nothing to search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Procedures;
using UnityEngine;


namespace Pelberia.Common.JsonEditor
{
    public class DisplayOffForGuidanceBool : DisplayBase
    {

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            // Checked first so other types never reach the parentPrefix indexing, which needs at
            // least four entries.
            if (type != typeof(bool))
            {
                return false;
            }

            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }
            if (OperationActionBase.GetRelevantOverrides(parentPrefix[parentPrefix.Count - 4]).Contains(parentPrefix[parentPrefix.Count-1]))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds nothing, not even the base search text, so this field never matches a search.
        /// </summary>
        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
        {
        }
    }
}
