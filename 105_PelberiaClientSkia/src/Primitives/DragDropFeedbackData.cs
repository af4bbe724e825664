/*
 * Mutable drag-and-drop feedback: pointer location, state, hovered view and originator text, which
 * Reset returns to Empty, None and null.
 */
using Pelberia.Client.Skia.Layout;
using SkiaSharp;

namespace Pelberia.Client.Skia.Primitives
{
	public class DragDropFeedbackData
	{
		public SKPoint Location { get; set; }

		public DragDropState State { get; set; }

		public View HoveredView { get; set; }

		public string OriginatorInfo { get; set; }

		public void Reset()
		{
			Location = SKPoint.Empty;
			State = DragDropState.None;
			OriginatorInfo = null;
			HoveredView = null;
		}
	}
}
