/*
 * Handles plain ConfigurationAction values with the unchanged behaviour of
 * ConfigurationActionSyncHandler and no overrides of its own.
 */
using RTG;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class GenericConfigurationActionSyncHandler : ConfigurationActionSyncHandler<ConfigurationAction>
    {

        public GenericConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync) { }
    }
}
