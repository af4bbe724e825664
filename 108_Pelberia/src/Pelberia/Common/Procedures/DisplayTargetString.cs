/*
 * Shows a read-only target path string. The first slash-separated segment is resolved to a scene
 * object's name through the current procedure player's reference manager, and a segment that
 * resolves to nothing is marked in red.
 */
using Pelberia.Common.JsonEditor;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.DataManagement;

namespace Pelberia.Common.Procedures
{
	public class DisplayTargetString : DisplaySimpleLine
	{
		//============================================================
		// Methods (protected override)
		//============================================================

		protected override void SetupValueDisplay(string text)
		{
			if (_valueInput != null)
			{
				_valueInput.interactable = false;

				var escaped = InputLimiter.EscapeAllBackslashes(ProcessDisplayText(text));
				_valueInput.SetTextWithoutNotify(escaped);
				// The field is hidden only when it is nullable, the null option is shown and the
				// value is null.
				_valueInput.gameObject.SetActive(!_nullable || _tracker.HideNullOption || _tracker.Value != null);
			}
		}
		protected override string ProcessDisplayText(string text, TypeInstanceTracker tracker = null)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return text;
			}

			var parts = text.Split('/');
			var firstPart = parts[0];
			// A leading slash gives an empty first segment, and the text is then returned
			// unchanged.
			if (string.IsNullOrEmpty(firstPart))
			{
				return text;
			}

			var state = SynergyStateManager.GetSingleton<ProcedureManagerState>();
			var player = state.CurrentProcedureViewer.GetProcedurePlayer();
			var obj = player.ReferenceManager.GetGameObject(firstPart, true);
			if (obj == null)
			{
				// Example: "abc/child" with no object for abc becomes
				// "<color=red>abc</color>/child"; with a match, abc is replaced by that object's
				// name.
				firstPart = $"<color=red>{firstPart}</color>";
			}
			else
			{
				firstPart = obj.name;
			}

			parts[0] = firstPart;
			return string.Join("/", parts);
		}
		protected override void OnValueSubmitted(string newValue)
		{
			// no value can be changed from here
		}
	}
}
