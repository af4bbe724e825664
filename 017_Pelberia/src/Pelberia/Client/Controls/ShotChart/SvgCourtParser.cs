/*
 * Turns the SVG stored for each court type into drawing data: a Skia picture that keeps only the
 * top-level court-lines group, and zone shapes read from the group named after a zoning. Each call
 * opens the embedded SVG again from a new stream. Zone labels start at each path's bounding-box
 * center and are then pulled into a margin 30 units inside the document.
 */
using Svg;
using Svg.Skia;
using SkiaSharp;
using Pelberia.Client.Controls.ShotChart.Models;
using Pelberia.Client.Controls.ShotChart.Resources;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using System.Linq;

namespace Pelberia.Client.Controls.ShotChart;

public static class SvgCourtParser
{
    public static SKSvg GetCourtPicture(ShotChartCourt court)
    {
        var document = SvgDocument.Open<SvgDocument>(GetCourtStream(court));

        // Removes every top-level group whose id is not court-lines. The ToList copy lets the
        // removal run without changing the collection that is being enumerated.
        GetGroupsById(document, "court-lines", inverse: true)
            .ToList().ForEach(g => document.Children.Remove(g));

        var svg = new SKSvg();
        svg.FromSvgDocument(document);

        return svg;
    }

    public static Zone[] GetZones(ShotChartCourt court, ShotChartZoning zoning)
    {
        // No zoning yields an empty array without opening the SVG.
        if (zoning == ShotChartZoning.None)
        {
            return [];
        }

        var groupId = GetZoningGroupId(zoning);
        var document = SvgDocument.Open<SvgDocument>(GetCourtStream(court));

        // Single throws when the document has no such group or has more than one.
        var zonesGroup = GetGroupsById(document, groupId).Single();
        // Only direct path children become zones, and CreateZone returns null for a path that Skia
        // cannot parse.
        var paths = zonesGroup.Children.OfType<SvgPath>();
        var zones = paths
            .Select(p => CreateZone(zoning, p))
            .ToArray();

        // Clamping uses the document's declared width and height as its bounds.
        DistributeLabels(zones, new SKRect(0, 0, document.Width.Value, document.Height.Value));

        return zones;
    }

    private static Zone? CreateZone(ShotChartZoning zoning, SvgPath p)
    {
        var zone = new Zone
        {
            Zoning = zoning,
            Id = p.ID,
            Path = SKPath.ParseSvgPathData(p.PathData.ToString()),
        };

        if (zone.Path == null)
        {
            return null;
        }

        zone.Path.Close();
        zone.LabelPosition = GetLabelPosition(zone.Path);

        return zone;
    }

    private static IEnumerable<SvgGroup> GetGroupsById(SvgDocument document, string id, bool inverse = false)
    {
        return document.Children
            .OfType<SvgGroup>()
            .Where(g => inverse ? g.ID != id : g.ID == id);
    }

    private static SKPoint GetLabelPosition(SKPath p)
    {
        var bounds = p.TightBounds;
        return new SKPoint(bounds.MidX, bounds.MidY);
    }

    private static void DistributeLabels(Zone[] zones, SKRect bounds)
    {
        // Labels are clamped into the document shrunk by 30 on each side: in a 500 by 470
        // document, a label at (10, 460) moves to (30, 440).
        bounds.Inflate(-30, -30);

        foreach (var zone in zones)
        {
            if (zone.LabelPosition.X < bounds.Left)
            {
                zone.LabelPosition = zone.LabelPosition.WithX(bounds.Left);
            }

            if (zone.LabelPosition.X > bounds.Right)
            {
                zone.LabelPosition = zone.LabelPosition.WithX(bounds.Right);
            }

            if (zone.LabelPosition.Y < bounds.Top)
            {
                zone.LabelPosition = zone.LabelPosition.WithY(bounds.Top);
            }

            if (zone.LabelPosition.Y > bounds.Bottom)
            {
                zone.LabelPosition = zone.LabelPosition.WithY(bounds.Bottom);
            }
        }
    }

    private static string GetZoningGroupId(ShotChartZoning zoning)
    {
        // None maps to court-lines, but GetZones returns before it ever asks for that mapping.
        var zoningLabel = zoning switch
        {
            ShotChartZoning.None => "court-lines",
            ShotChartZoning.Zones11 => "zones-11",
            ShotChartZoning.Zones16 => "zones-16",
            ShotChartZoning.Zones32 => "zones-32",
            _ => throw new ArgumentOutOfRangeException(nameof(zoning), zoning, null)
        };
        return zoningLabel;
    }

    private static MemoryStream GetCourtStream(ShotChartCourt court)
    {
        // Each call wraps the resource bytes in a new MemoryStream, and a court value not listed
        // here throws.
        var stream = court switch
        {
            ShotChartCourt.Chart0NbaCourt => new MemoryStream(Courts.nba_court),
            ShotChartCourt.Chart1FibaCourt => new MemoryStream(Courts.fiba_court),
            ShotChartCourt.Chart2Fiba2009Court => new MemoryStream(Courts.fiba_2009_court),
            ShotChartCourt.Chart3College => new MemoryStream(Courts.college_men_court),
            ShotChartCourt.Chart4HighSchool => new MemoryStream(Courts.college_women_court),
            _ => throw new ArgumentOutOfRangeException(nameof(court), court, null)
        };
        return stream;
    }
}
