/*
 * Handles plain Operation values entirely through OperationSyncHandler, with no overrides of its
 * own.
 */
using RTG;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class GenericOperationSyncHandler : OperationSyncHandler<Operation>
    {

        public GenericOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }
    }
}
