/*
 * State holder with a single ContentCache field, which starts out null.
 */
using Synergy.StateManager;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.Procedures
{
public class InternalProcedureManagerState : StateHolder<InternalProcedureManagerState>
{
    public StateField<ContentCache> ContentCache = new StateField<ContentCache>(null);
}
}
