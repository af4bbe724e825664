/*
 * Holds the state of an interactive shot chart and turns pointer input into selection, playback
 * and zone events. Subscriptions set up in the constructor keep CourtInfo in step: a new court or
 * zoning reloads the court and recomputes hits, and new shot points recompute hits and set the
 * attention flag. Mouse handlers act only in tagging mode. With zoning on, they hit-test court
 * zones in the picture's cull rect; otherwise they find shot points by distance or by a drag
 * rectangle. The handlers only raise SelectionChanged, while SelectedPoints is replaced through
 * SetSelectedPoints, which also derives the selected zones.
 */
using Pelberia.Client.Skia.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Controls.ShotChart.Enums;
using Pelberia.Client.Controls.ShotChart.Events;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;

namespace Pelberia.Client.Controls.ShotChart.ViewModels;

public partial class ShotChartViewModel : ReactiveObject
{
    public ShotChartViewModel()
    {
        this.WhenAnyValue(x => x.Sport)
            .Subscribe(sport => { IsSupportedSport = sport != ShotChartSport.Unsupported; });
        // This is created before the Court, Zoning and ShotPoints subscriptions because
        // WhenAnyValue fires once at once with the current value, and those handlers already use
        // CourtInfo.
        CourtInfo = new CourtInfoViewModel();
        this.WhenAnyValue(x => x.Court).Subscribe(court =>
        {
            CourtInfo.LoadCourt(court, Zoning);
            CourtInfo.RecalculateHits(ShotPoints);
        });
        this.WhenAnyValue(x => x.Zoning).Subscribe(zoning =>
        {
            CourtInfo.LoadCourt(Court, zoning);
            CourtInfo.RecalculateHits(ShotPoints);
        });
        this.WhenAnyValue(x => x.ShotPoints)
            .Subscribe(shotPoints =>
            {
                CourtInfo.RecalculateHits(shotPoints);
                // The attention flag is on whenever at least one shot point is loaded.
                IsAttention = shotPoints.Count > 0;
            });
        // Flipping goes through the IsZoningEnabled setter, so the Zoning subscription reloads the
        // court with the new zoning.
        ToggleZoningCommand = ReactiveCommand.Create(() => IsZoningEnabled = !IsZoningEnabled);
    }

    [Reactive(SetModifier = AccessModifier.Private)]
    private bool _isSupportedSport;
    [Reactive(SetModifier = AccessModifier.Private)]
    private bool _isAttention;

    /// <summary>
    /// Maximum distance from the pointer to a shot point for it to be picked, in the same units as
    /// ShotLocation, which SetShotPoints keeps within 0 to 1.
    /// </summary>
    private const float SelectionTolerance = 0.025f;
    /// <summary>
    /// A press and release closer than this count as a click. For example, a move of 0.01 selects
    /// the nearest point, while 0.02 selects by rectangle.
    /// </summary>
    private const float DragTolerance = 0.015f;

    public CourtInfoViewModel CourtInfo { get; }

    [Reactive]
    private ShotChartSport _sport;

    [Reactive]
    private ShotChartMode _mode;

    [Reactive]
    private ShotChartCourt _court;

    [Reactive]
    private ShotChartZoning _zoning;

    [Reactive]
    private bool _forceShowPoints;

    [Reactive]
    internal partial IReadOnlyCollection<ShotPoint> ShotPoints { get; private set; } = ReadOnlyCollection<ShotPoint>.Empty;

    [Reactive]
    private bool _canDragClips;

    public void SetShotPoints(ShotPoint[] shotPoints)
    {
        ArgumentNullException.ThrowIfNull(shotPoints);

        // Replacing the whole collection triggers the ShotPoints subscription, so hits are
        // recalculated with the clamped locations.
        ShotPoints = shotPoints.Select(ClampToBoundary).ToArray();
    }

    public event EventHandler<SelectedPointsChangedEventArgs>? SelectionChanged;

    public event EventHandler<PlaybackRequestedEventArgs>? PlaybackRequested;

    public event EventHandler<ZoneActivatedEventArgs>? ZoneActivated;


    [Reactive]
    internal partial IReadOnlyCollection<Guid> SelectedPoints { get; private set; } = ReadOnlyCollection<Guid>.Empty;

    public ICommand ToggleZoningCommand { get; }

    public bool IsZoningEnabled
    {
        // Any zoning other than None counts as enabled, but the setter only ever switches between
        // None and Zones32.
        get => Zoning != ShotChartZoning.None;
        set
        {
            Zoning = value ? ShotChartZoning.Zones32 : ShotChartZoning.None;
            // The property has no field of its own, so its change is raised here by hand.
            this.RaisePropertyChanged();
        }
    }

    public void SetSelectedPoints(Guid[] selectedPoints)
    {
        SelectedPoints = selectedPoints;
        // Selected zones are rebuilt only after SelectedPoints has been replaced, because the sync
        // reads it.
        SyncSelectedZonesFromSelectedPoints();
    }

    private Guid[] GetShotPointIdsForZone(string zoneId)
    {
        // An empty or null zone id yields no points.
        if (string.IsNullOrEmpty(zoneId))
            return [];

        return ShotPoints
            .Where(p => CourtInfo.GetZoneForShotPoint(p)?.Id == zoneId)
            .Select(p => p.Id)
            .ToArray();
    }

    public Guid[] GetShotPointIdsForZoneActivation(string activatedZoneId)
    {
        // The points of every currently selected zone are returned, plus those of the activated
        // one. For example, with A and B selected and C activated, points in A, B and C are
        // returned.
        var zoneIds = CourtInfo.SelectedZones.Select(z => z.Id).ToHashSet(StringComparer.Ordinal);
        if (!string.IsNullOrEmpty(activatedZoneId))
            zoneIds.Add(activatedZoneId);

        // This case only happens when no zone is selected and the id is empty, so the fallback
        // returns an empty array.
        if (zoneIds.Count == 0)
            return GetShotPointIdsForZone(activatedZoneId);

        return ShotPoints
            .Where(p =>
            {
                var g = CourtInfo.GetZoneForShotPoint(p);
                return g != null && zoneIds.Contains(g.Id);
            })
            .Select(p => p.Id)
            .Distinct()
            .ToArray();
    }

    public void OnMouseDoubleClick(SKPoint mouseLocation)
    {
        if (Mode != ShotChartMode.Tagging)
            return;

        if (IsZoningEnabled)
        {
            // Zone hit-testing needs the court picture's bounds. Without a picture, or on a miss,
            // the double-click does nothing.
            var cullRect = CourtInfo?.CourtSvg?.Picture?.CullRect;
            if (cullRect == null)
                return;

            var relativePoint = SkiaUtils.AbsoluteTo(mouseLocation, cullRect.Value);
            var hitZone = CourtInfo.GetZoneForPoint(relativePoint);
            if (hitZone == null)
                return;

            ZoneActivated?.Invoke(this, new ZoneActivatedEventArgs(hitZone.Id));
            return;
        }

        // Guid.Empty means that no point lies within SelectionTolerance, so playback is not
        // requested.
        var pointId = TryGetNearestPoint(mouseLocation, selectedOnly: false);
        if (pointId != Guid.Empty)
            PlaybackRequested?.Invoke(this, new PlaybackRequestedEventArgs(pointId));
    }

    public void OnMouseDown(SKPoint mouseDown, bool isCtrlOrCmdPressed)
    {
        if (Mode != ShotChartMode.Tagging)
            return;

        var selectOnly = true;

        // With no modifier and nothing selected, the press immediately selects at the press
        // location. The nearest-point search below then looks at all points instead of only
        // selected ones.
        if (!isCtrlOrCmdPressed && SelectedPoints.Count == 0)
        {
            SetSelection(mouseDown, mouseDown, false);
            selectOnly = false;
        }

        if (IsZoningEnabled)
        {
            // In zoning mode, dragging is allowed wherever the press lands.
            CanDragClips = true;

            return;
        }

        var pointId = TryGetNearestPoint(mouseDown, selectOnly);
        // Dragging is allowed only when the press is near a point and no modifier is held.
        CanDragClips = pointId != Guid.Empty && !isCtrlOrCmdPressed;
    }

    public void OnMouseMove(SKPoint mousePosition)
    {
        if (Mode != ShotChartMode.Tagging)
            return;

        if (IsZoningEnabled)
        {
            var zone = CourtInfo.GetZoneForPoint(SkiaUtils.AbsoluteTo(mousePosition, CourtInfo.CourtSvg.Picture.CullRect));
            // Set to null when the pointer is over no zone.
            CourtInfo.HoveredZone = zone;
        }
    }

    public void OnMouseUp(SKPoint mouseDown, SKPoint mouseUp, bool isCtrlOrCmdPressed)
    {
        if (Mode != ShotChartMode.Tagging)
            return;

        SetSelection(mouseDown, mouseUp, isCtrlOrCmdPressed);
    }

    public void OnMouseLeave()
    {
        if (Mode != ShotChartMode.Tagging)
            return;

        if (IsZoningEnabled)
        {
            CourtInfo.HoveredZone = null;
        }
    }

    private void SetSelection(SKPoint mouseDown, SKPoint mouseUp, bool isCtrlOrCmdPressed)
    {
        // Any release ends a possible clip drag before the selection is evaluated.
        CanDragClips =  false;

        if (IsZoningEnabled)
        {
            SetZonesSelection(mouseUp, isCtrlOrCmdPressed);
            return;
        }

        SetPointsSelection(mouseDown, mouseUp, isCtrlOrCmdPressed);
    }

    private void SetPointsSelection(SKPoint mouseDown, SKPoint mouseUp, bool isCtrlOrCmdPressed)
    {
        //одиночный клик
        var dragStep = mouseDown - mouseUp;
        if (dragStep.Length < DragTolerance)
        {
            var pointId = TryGetNearestPoint(mouseUp);
            // A click on empty space still reports an empty selection; the last event argument is
            // false for clicks and true for rectangle selection.
            var selection = pointId != Guid.Empty ? new[] { pointId } : [];

            SelectionChanged?.Invoke(this, new SelectedPointsChangedEventArgs(selection, isCtrlOrCmdPressed, false));

            return;
        }

        var selectionRect = SkiaUtils.CreateRectFromPoints([mouseDown, mouseUp]);
        var points = GetPointsInRect(selectionRect);

        SelectionChanged?.Invoke(this, new SelectedPointsChangedEventArgs(points, isCtrlOrCmdPressed, true));
    }

    private void SetZonesSelection(SKPoint mouseUp, bool isCtrlOrCmdPressed)
    {
        var cullRect = CourtInfo?.CourtSvg?.Picture?.CullRect;
        if (cullRect == null)
            return;

        var relativePoint = SkiaUtils.AbsoluteTo(mouseUp, cullRect.Value);
        var hitZone = CourtInfo.GetZoneForPoint(relativePoint);

        // Without the modifier the zone selection starts over; with it, the hit zone is added to
        // the existing ones.
        if (!isCtrlOrCmdPressed)
            CourtInfo.SelectedZones.Clear();

        if (hitZone == null)
        {
            SelectionChanged?.Invoke(
                this,
                new SelectedPointsChangedEventArgs([], isCtrlOrCmdPressed, false));
            return;
        }

        CourtInfo.SelectedZones.Add(hitZone);

        // Only the points of the zone just hit are reported, and the modifier flag is passed on
        // with them.
        var selection = ShotPoints
            .Where(p => CourtInfo.GetZoneForShotPoint(p) == hitZone)
            .Select(p => p.Id)
            .ToArray();
        SelectionChanged?.Invoke(
            this,
            new SelectedPointsChangedEventArgs(selection, isCtrlOrCmdPressed, false));
    }

    private void SyncSelectedZonesFromSelectedPoints()
    {
        // Clearing first means that, with zoning off or no zones loaded, the result is an empty
        // zone selection.
        CourtInfo.SelectedZones.Clear();

        if (!IsZoningEnabled || CourtInfo.Zones == null || CourtInfo.Zones.Length == 0)
            return;

        var selectedSet = SelectedPoints.ToHashSet();

        // засчитываем только зоны, у которых все их shot point попали в selection
        foreach (var zone in CourtInfo.Zones)
        {
            var zonePointIds = ShotPoints
                .Where(p => CourtInfo.GetZoneForShotPoint(p) == zone)
                .Select(p => p.Id)
                .ToArray();

            // Zones without points are skipped, so an empty zone never counts as selected.
            if (zonePointIds.Length == 0)
                continue;

            // A zone is selected only when all its points are. For example, a zone with 3 points
            // of which 2 are selected stays unselected.
            if (zonePointIds.All(selectedSet.Contains))
                CourtInfo.SelectedZones.Add(zone);
        }
    }

    private Guid TryGetNearestPoint(SKPoint mouseLocation, bool selectedOnly = false)
    {
        var shotPoints = ShotPoints.SafeToArray();

        if (selectedOnly)
            shotPoints = shotPoints.Where(p => SelectedPoints.Contains(p.Id)).ToArray();

        // The closest point within tolerance wins. For example, distances 0.01 and 0.02 pick the
        // first, and 0.03 is excluded. With no candidate, FirstOrDefault yields Guid.Empty.
        return shotPoints.Select(p => (Point: p, Distance: (p.ShotLocation.ToSKPoint() - mouseLocation).Length))
            .Where(p => p.Distance < SelectionTolerance).OrderBy(p => p.Distance).Select(p => p.Point.Id).FirstOrDefault();
    }

    private Guid[] GetPointsInRect(SKRect rect) => ShotPoints.SafeToArray().Where(p => rect.Contains(p.ShotLocation.ToSKPoint())).Select(p => p.Id).ToArray();

    /// <summary>
    /// Both bounds are inclusive, so 0 and 1 are inside.
    /// </summary>
    private static bool IsInsideBoundary(ShotLocation relative) => relative is { X: >= 0f and <= 1f, Y: >= 0f and <= 1f };
    
    private static ShotPoint ClampToBoundary(ShotPoint shotPoint)
    {
        if (IsInsideBoundary(shotPoint.ShotLocation))
            return shotPoint;

        var x = Math.Clamp(shotPoint.ShotLocation.X, min: 0f, max: 1f);
        var y = Math.Clamp(shotPoint.ShotLocation.Y, min: 0f, max: 1f);

        // For example, (1.2, -0.1) becomes (1, 0). The with-expression keeps Id and ShotPointType.
        return shotPoint with { ShotLocation = new ShotLocation(x, y) };
    }
}
