/*
 * Validates visibility configuration actions by requiring the Target field to hold a reference
 * that resolves in the live player; no other field is checked.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class VisibilityConfigurationActionSyncHandler : ConfigurationActionSyncHandler<VisibilityConfigurationAction>
    {
        public VisibilityConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        public override string Validate(TypeInstanceTracker displayTracker)
        {
            var referenceCheck = ValidateReferenceField(displayTracker, "Target", out var _);
            return referenceCheck;
        }
    }
}
