/*
 * Base band that turns a short click into a playback position: MouseDown stores the press point,
 * and MouseUp, if the pointer moved less than 3 pixels, converts its X to a time and passes it to
 * SetPositionAndNotify.
 */
using System;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Bands;

public abstract class PlaybackAwareBand(TimelineViewModel timelineVM) : Pelberia.Client.Skia.Layout.Container, IMouseInteractive, IHitTestable
{
	private SKPoint _clickedLocation;

	public override void MouseDown(MouseEventData eventData)
	{
		_clickedLocation = eventData.Location;
	}

	public override void MouseUp(MouseEventData eventData)
	{
		if (!IsClicked(eventData.Location)) return;
		
		// Adds the scroll distance, subtracts the band's left edge, then divides by the scale; for
		// example, X 150, offset -50, left 100 and scale 2 give 50.
		var position = (eventData.Location.X + Math.Abs(timelineVM.Scroll.HorizontalOffset) - AbsoluteFrame.Left) / timelineVM.Timing.Scale;
		
		timelineVM.SetPositionAndNotify(position, false, false);

		_clickedLocation = SKPoint.Empty;
	}

	private bool IsClicked(SKPoint location)
	{
		return _clickedLocation != SKPoint.Empty && SKPoint.Distance(_clickedLocation, location) < 3;
	}

	public virtual bool HitTest(SKPoint location, out ShapePartHit hitPoint)
	{
		if (AbsoluteFrame.Contains(location))
		{
			hitPoint = ShapePartHit.Inside;
			return true;
		}
		hitPoint = ShapePartHit.None;
		return false;
	}
}
