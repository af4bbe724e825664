/*
 * Double-click handler whose override only forwards to the base behavior; it is declared async but
 * awaits nothing, so it runs synchronously.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.WSA;
using Pelberia.Common.JsonEditor;
using UnityEngine.UI;
using RuntimeTransformGizmos;
using BelvoTo.ContentSystem.DataManagement;

namespace Pelberia.Common.Procedures
{
	public class TargetFocuser : DoubleClickHandler
	{
		//============================================================
		// PUBLIC
		//============================================================

		public override async void OnDoubleClick(TypeInstanceTracker tracker)
		{
			base.OnDoubleClick(tracker);
		}
	}
}
