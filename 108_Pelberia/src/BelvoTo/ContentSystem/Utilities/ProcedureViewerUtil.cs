/*
 * Collects the procedure viewers among the current content space's permanent viewers and answers
 * whether any exist or any has a running player. Both query methods call GetProcedureViewers
 * afresh each time, so the list is rebuilt on every call and nothing is cached between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.Procedures;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Utilities;

namespace BelvoTo.ContentSystem.Utilities
{
    /// <summary>
    /// Utility methods for <see cref="ProcedureViewer"/>.
    /// </summary>
    public static class ProcedureViewerUtil
    {
        public static bool HasProcedureInSpace()
        {
            return GetProcedureViewers().Count > 0;
        }

        public static bool HasActiveProcedureInSpace()
        {
            // Any stops at the first running player; a viewer whose player is null counts as not
            // running, so an empty space gives false.
            return GetProcedureViewers().Any(procedureViewer =>
            {
                ProcedurePlayer procedurePlayer = procedureViewer.GetProcedurePlayer();
                if (procedurePlayer == null)
                {
                    return false;
                }

                return procedurePlayer.State.Mode.Value == ProcedurePlayerMode.Running;
            });
        }
        
        public static List<ProcedureViewer> GetProcedureViewers()
        {
            //Find all procedure viewers in the space.
            List<ProcedureViewer> procedureViewers = new List<ProcedureViewer>();
            // If the manager instance or its current space is missing, the null-conditional chain
            // yields null and the empty list below is returned rather than throwing.
            List<IContentViewer> permanentViewers = ContentSpaceManager.SafeInstance?.CurrentContentSpace?.GetPermanentViewers();

            if (permanentViewers == null)
            {
                return procedureViewers;
            }
            
            foreach (IContentViewer permanentViewer in permanentViewers)
            {
                if (permanentViewer.GetContentType() != ContentType.Procedure)
                {
                    continue;
                }

                // A viewer is only collected when it is a ViewerRoot whose inner Viewer is a
                // ProcedureViewer; a procedure-typed viewer of any other shape is skipped
                // silently.
                if (permanentViewer is ViewerRoot viewerRoot)
                {
                    if (viewerRoot.Viewer is ProcedureViewer procedureViewer)
                    {
                        procedureViewers.Add(procedureViewer);
                    }
                }
            }

            return procedureViewers;
        }
    }
}
