/*
 * Validates a transform configuration action with the base checks first and then requires a valid
 * Target reference, returning the first error found.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
	public class TransformActionSyncHandler : ConfigurationActionSyncHandler<TransformConfigurationAction>
	{
		public TransformActionSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

		public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
		{
			string error = base.Validate(displayTracker);
			if (error != null) return error;

			error = ValidateReferenceField(displayTracker, "Target", out _, true);
			return error;
		}
	}
}
