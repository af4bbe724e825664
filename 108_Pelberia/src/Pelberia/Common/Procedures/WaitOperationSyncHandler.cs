/*
 * Selecting a wait operation only clears the current transform manipulation, leaving no gizmo
 * context; all other hooks come from the operation base handler.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class WaitOperationSyncHandler : OperationSyncHandler<WaitOperation>
    {
        public WaitOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        protected override async void OnSelect(TypeInstanceTracker tracker, WaitOperation value,
            List<TypeInstanceTracker> selectedChildren)
        {
            Sync.ClearCurrentManipulation();
        }
    }
}
