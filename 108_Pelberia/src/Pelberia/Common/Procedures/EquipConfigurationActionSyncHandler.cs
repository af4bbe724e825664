/*
 * Syncs EquipConfigurationAction entries; its only override is validation, which checks that the
 * Target reference field resolves and returns that error text or null, while everything else comes
 * from ConfigurationActionSyncHandler.
 */
using RTG;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class EquipConfigurationActionSyncHandler : ConfigurationActionSyncHandler<EquipConfigurationAction>
    {

        public EquipConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
        {
            GameObject refGO;
            string referenceErrorString = ValidateReferenceField(displayTracker, "Target", out refGO);
            if (referenceErrorString != null)
                return referenceErrorString;
            
            return null;
        }
    }
}
