/*
 * Handles HierarchyColliderTarget values with the base TypeSyncHandler behaviour and no overrides.
 */
namespace Pelberia.Common.Procedures
{
    public class HierarchyColliderSyncHandler : TypeSyncHandler<HierarchyColliderTarget>
    {
        public HierarchyColliderSyncHandler(ProcedureEditViewSync sync) : base(sync) { }
    }
}
