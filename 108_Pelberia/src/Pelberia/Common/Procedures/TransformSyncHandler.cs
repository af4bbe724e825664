/*
 * Gives the camera focus list for a selected Unity Transform: the transform itself as the only
 * entry, or null when the tracked value is not a Transform.
 */
using UnityEngine;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class TransformSyncHandler : TypeSyncHandler<Transform>
    {
        public TransformSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        public override List<Component> ListFocusObjects(TypeInstanceTracker tracker, List<TypeInstanceTracker> selectedChildren)
        {
            var transform = tracker.Value as Transform;
            if (transform == null)
            {
                return null;
            }
            return new List<Component> { transform };
        }
    }
}
