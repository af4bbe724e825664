using Newtonsoft.Json.Linq;
using Synergy.SharedImplementation.Setup;
using Synergy.SharedInterface.General;
using TMPro;
using UnityEngine;
using UnityEngine.WSA;
using static PhotonEventLabels;
using Pelberia.Common.JsonEditor;
using UnityEngine.UI;
using RuntimeTransformGizmos;
using BelvoTo.ContentSystem.DataManagement;
using PhotonMultiplayer;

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
