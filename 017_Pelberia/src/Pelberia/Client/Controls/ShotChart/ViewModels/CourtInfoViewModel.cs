using ReactiveUI;
using ReactiveUI.SourceGenerators;
using SkiaSharp;
using Svg.Skia;
using Pelberia.Client.Controls.ShotChart.Models;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using System.Collections.ObjectModel;

namespace Pelberia.Client.Controls.ShotChart.ViewModels;

public partial class CourtInfoViewModel : ReactiveObject
{
    public SKSvg CourtSvg { get; set; }

    public Zone[] Zones { get; set; }

    public ShotChartCourt Court { get; set; }

    public ShotChartZoning Zoning { get; set; }

    [Reactive] public partial Zone? HoveredZone { get; set; }

    public ObservableCollection<Zone> SelectedZones { get; } = new();

    public void LoadCourt(ShotChartCourt court, ShotChartZoning zoning)
    {
        Court = court;
        Zoning = zoning;
        CourtSvg = SvgCourtParser.GetCourtPicture(court);
        // Paths that failed to parse come back as nulls and are dropped here, so loops over Zones
        // do not need to check for that.
        Zones = SvgCourtParser.GetZones(court, zoning).Where(zone => zone != null).ToArray();

        foreach (var zone in Zones)
        {
            zone.Path.Close();
        }
    }

    public void RecalculateHits(IEnumerable<ShotPoint> shotPoints)
    {
        // Counters are reset first, so with zoning None all zones end at zero.
        foreach (var zone in Zones)
        {
            zone.Hits = 0;
            zone.Attempts = 0;
        }
        

        if (Zoning == ShotChartZoning.None)
        {
            return;
        }

        foreach (var shotPoint in shotPoints)
        {
            var zone = GetZoneForShotPoint(shotPoint);

            if (zone == null)
            {
                continue;
            }

            // Only Hit counts as made, while every type but Default counts as an attempt, so misses
            // add attempts only.
            zone.Hits += shotPoint.ShotPointType == ShotPointType.Hit ? 1 : 0;
            zone.Attempts += shotPoint.ShotPointType != ShotPointType.Default ? 1 : 0;
        }
    }

    public Zone GetZoneForPoint(SKPoint point) => Zones.FirstOrDefault(zone => zone.Contains(point));

    public Zone GetZoneForShotPoint(ShotPoint shotPoint)
    {
        // Relative shot locations are scaled to the court picture's cull rectangle, the same space
        // the zone paths use.
        var point = shotPoint.ShotLocation.TranslateToAbsolute(CourtSvg.Picture.CullRect);
        return GetZoneForPoint(point);
    }
}
