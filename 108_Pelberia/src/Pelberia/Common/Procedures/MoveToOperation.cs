/*
 * MoveToOperation describes a step that sends the user to a Position, with an optional area
 * Diameter. It turns on only the highlight socket override and names MoveToOperationHandler to run
 * it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer.Avatars;
using System;
using UnityEngine;

namespace Pelberia.Common.Procedures {
	[DisplayTitle("Move To", "MoveTo")]
	public class MoveToOperation : Operation {
		[Tooltip("Position for the user to go.")]
		public Vector3 Position;

		[Advanced]
		[Tooltip("Size of the area")]
		[SortOrder(-3)]
		public float? Diameter;

		protected override HighlightOverrideSettings GetRelevantOverrides() {
			return new HighlightOverrideSettings {
				ShowHighlightSocket = true,
			};
		}

		public override Type GetHandler() {
			return typeof(MoveToOperationHandler);
		}
	}
}
