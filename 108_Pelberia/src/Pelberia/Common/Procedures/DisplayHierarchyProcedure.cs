/*
 * When a procedure node's tracker is set, fetches the ProcedureHierarchy from the procedure
 * window, caches it, and passes it the tracked value as a Procedure.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DisplayHierarchyProcedure : DisplayFoldable
    {
        private ProcedureHierarchy _procedureHierarchy;

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            Procedure proc = tracker.Value as Procedure;
            
            if (_procedureHierarchy == null)
            {
                _procedureHierarchy = _procedureWindow.GetComponent<ProcedureHierarchy>();
            }
            // Does nothing when this procedure is already the current one.
            _procedureHierarchy.RefreshProcedure(proc);
            
        }
    }
}
