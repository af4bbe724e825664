using System.Collections.Generic;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor
{
	/// <summary>
	/// Placeholder editor field to show drag targets. The logic however is in the <see cref="DragEventsTarget"/> script attach to an image below this item.
	/// </summary>
	public class DragTargetPlaceHolder : DisplayBase
	{
		/// <summary>
		/// This type is used only as a marker, so this editor is chosen just for drag target rows.
		/// </summary>
		public class DummyDragClass
		{
			
		}
		public override bool IsTypeSupported(System.Type type, List<string> parentPrefix)
		{
			return type == typeof(DummyDragClass);
		}
	}
}
