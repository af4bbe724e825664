/*
 * Validates a toggle-event configuration action. The EventOrEventGroupId of each entry in the
 * Events list is checked before the base checks. The first error is returned, prefixed with the
 * list field's name.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
	public class ToggleEventConfigurationActionSyncHandler : ConfigurationActionSyncHandler<ToggleEventConfigurationsAction>
	{
		public ToggleEventConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

		public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
		{
			string error = ValidateList(displayTracker.FindChildNamed("Events"));
			if (error != null) return error;
			return base.Validate(displayTracker);
		}

		// Validate the toggle event correctly - ID and GroupsIDs
		private string ValidateList(TypeInstanceTracker eventToggleEntryListTracker)
		{
			// A missing Events field, a null value, or a value that is not a
			// List<ToggleEventEntry> passes. Entries that are null or have an empty ID are
			// skipped.
			if (eventToggleEntryListTracker == null)
			{
				return null;
			}

			if (eventToggleEntryListTracker.Value == null)
			{
				return null;
			}

			foreach (ToggleEventEntry entry in eventToggleEntryListTracker.Value as List<ToggleEventEntry> ?? new List<ToggleEventEntry>())
			{
				if (!string.IsNullOrEmpty(entry?.EventOrEventGroupId)) {
					string error = ValidateEventOrEventGroupId(entry.EventOrEventGroupId);
					if (error != null) return $"Field {eventToggleEntryListTracker.LocalId} : {error}";	
				}
			}

			return null;
		}
	}
}
