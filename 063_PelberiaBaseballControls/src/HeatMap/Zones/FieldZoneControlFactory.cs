using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Path = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Baseball.Controls.HeatMap.Zones;

/// <summary>
/// Builds the field zone shapes of FieldZonesControl: one Path per FieldZone, named after the zone,
/// on the control's 614 x 523 canvas, where the field spans CoordinatesHelper.Field's width and
/// home plate sits at its logged offset above the bottom. Fair zones are sectors of rings around
/// home plate (infield, outfield, beyond the fence) split by the angle from the centre line; the
/// foul territory lies outside the foul lines.
/// </summary>
internal static class FieldZoneControlFactory
{
	private const double CanvasWidth = 614;
	private const double CanvasHeight = 523;

	// Radii in feet: home plate circle, end of the infield, the fence, end of the foul infield.
	private static readonly (double Home, double Infield, double Fence, double FoulInfield) BaseballFeet = (20, 160, 375, 200);
	private static readonly (double Home, double Infield, double Fence, double FoulInfield) SoftballFeet = (12, 85, 200, 110);

	// Beyond the fence the ring runs past the canvas, which clips it.
	private const double Beyond = 2.0;

	public static Control Create(bool isBaseball)
	{
		var pxPerFoot = CanvasWidth / CoordinatesHelper.Field.TotalWidth(isBaseball);
		var homeX = CanvasWidth / 2;
		var homeY = CanvasHeight * (1 - CoordinatesHelper.Field.YLoggedOffset(isBaseball) / CoordinatesHelper.Field.TotalHeight(isBaseball));
		var feet = isBaseball ? BaseballFeet : SoftballFeet;
		double home = feet.Home * pxPerFoot, infield = feet.Infield * pxPerFoot, fence = feet.Fence * pxPerFoot, foulInfield = feet.FoulInfield * pxPerFoot;

		var canvas = new Canvas { Width = CanvasWidth, Height = CanvasHeight, ClipToBounds = true };

		void Add(FieldZone zone, Geometry geometry) =>
			canvas.Children.Add(new Path { Name = zone.ToString(), Data = geometry });

		Geometry Sector(double inner, double outer, double fromDegrees, double toDegrees) =>
			BuildSector(homeX, homeY, inner, outer, fromDegrees, toDegrees);

		Add(FieldZone.HomePlate, new EllipseGeometry(new Rect(homeX - home, homeY - home, 2 * home, 2 * home)));

		Add(FieldZone.InfieldLeftFoulLine, Sector(home, infield, -45, -40));
		Add(FieldZone.InfieldLeft, Sector(home, infield, -40, -12));
		Add(FieldZone.InfieldCenter, Sector(home, infield, -12, 12));
		Add(FieldZone.InfieldRight, Sector(home, infield, 12, 40));
		Add(FieldZone.InfieldRightFoulLine, Sector(home, infield, 40, 45));

		Add(FieldZone.OutfieldLeftFoulLine, Sector(infield, fence, -45, -40));
		Add(FieldZone.OutfieldLeft, Sector(infield, fence, -40, -25));
		Add(FieldZone.OutfieldLeftCenter, Sector(infield, fence, -25, -8));
		Add(FieldZone.OutfieldCenter, Sector(infield, fence, -8, 8));
		Add(FieldZone.OutfieldRightCenter, Sector(infield, fence, 8, 25));
		Add(FieldZone.OutfieldRight, Sector(infield, fence, 25, 40));
		Add(FieldZone.OutfieldRightFoulLine, Sector(infield, fence, 40, 45));

		Add(FieldZone.HomeRunLeftFoulLine, Sector(fence, fence * Beyond, -45, -40));
		Add(FieldZone.HomeRunLeft, Sector(fence, fence * Beyond, -40, -25));
		Add(FieldZone.HomeRunLeftCenter, Sector(fence, fence * Beyond, -25, -8));
		Add(FieldZone.HomeRunCenter, Sector(fence, fence * Beyond, -8, 8));
		Add(FieldZone.HomeRunRightCenter, Sector(fence, fence * Beyond, 8, 25));
		Add(FieldZone.HomeRunRight, Sector(fence, fence * Beyond, 25, 40));
		Add(FieldZone.HomeRunRightFoulLine, Sector(fence, fence * Beyond, 40, 45));

		Add(FieldZone.FoulTerritoryInfieldLeft, Sector(home, foulInfield, -90, -45));
		Add(FieldZone.FoulTerritoryInfieldRight, Sector(home, foulInfield, 45, 90));
		Add(FieldZone.FoulTerritoryOutfieldLeft, Sector(foulInfield, fence, -90, -45));
		Add(FieldZone.FoulTerritoryOutfieldRight, Sector(foulInfield, fence, 45, 90));

		return canvas;
	}

	/// <summary>
	/// The part of the ring between the two radii around (cx, cy) that lies between the two angles,
	/// measured in degrees from straight up (the centre line), positive to the right.
	/// </summary>
	private static Geometry BuildSector(double cx, double cy, double inner, double outer, double fromDegrees, double toDegrees)
	{
		Point At(double radius, double degrees)
		{
			var a = degrees * Math.PI / 180;
			return new Point(cx + radius * Math.Sin(a), cy - radius * Math.Cos(a));
		}

		var geometry = new StreamGeometry();
		using (var ctx = geometry.Open())
		{
			ctx.BeginFigure(At(inner, fromDegrees), true);
			ctx.LineTo(At(outer, fromDegrees));
			ctx.ArcTo(At(outer, toDegrees), new Size(outer, outer), 0, false, SweepDirection.Clockwise);
			ctx.LineTo(At(inner, toDegrees));
			ctx.ArcTo(At(inner, fromDegrees), new Size(inner, inner), 0, false, SweepDirection.CounterClockwise);
			ctx.EndFigure(true);
		}

		return geometry;
	}
}
