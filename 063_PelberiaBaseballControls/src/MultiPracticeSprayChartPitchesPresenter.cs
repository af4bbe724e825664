/*
 * Draws a spray chart of batted-ball landing points from practice sessions onto an Avalonia
 * drawing context, and works out which pitches a pointer or a dragged rectangle selects.
 * RenderPitches walks the visible groups in layers and passes each pitch that has a hit fall
 * position to DrawPitch. DrawPitch sends batting-practice sessions to DrawBattingPracticePitch.
 * Both drawing methods build pens on first use and keep them in their own dictionaries for as long
 * as the presenter lives. GetSelectionSettings supplies callbacks that map pitches to pixels and
 * rectangles to grid cells, and GetPitchesFromSelection builds on those callbacks.
 */
#region Using Directives

using Avalonia;
using Avalonia.Media;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using static Pelberia.Common.Extensions;
using Pelberia.Core.HeatMap;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Pelberia.Baseball.Controls;

public class MultiPracticeSprayChartPitchesPresenter : MultiGamePitchesPresenter
{
    private readonly IBrush _pitchCircle = Brushes.LightGreen;
    private readonly IBrush _pitchFill = Brushes.LightGray;
    private readonly Pen _pitchStroke = new(Brushes.LightGray);
    /// <summary>
    /// Shared by every out drawn in DrawPitch. Its Thickness is reset on each out, so a change made
    /// for one pitch carries over to the next.
    /// </summary>
    private readonly Pen _bipOutStroke = new(Brushes.LightGreen);

    /// <summary>
    /// Pen cache for non-batting-practice pitches. The key is built from hit result, velocity
    /// range, dropped flag, thickness and an optional selected marker. The brush is not part of the
    /// key, so the first brush seen for a key is the one that stays.
    /// </summary>
    private readonly Dictionary<string, Pen> _pens = [];
    /// <summary>
    /// A separate cache for batting-practice pitches, filled the same way but keyed on the session
    /// hit trajectory.
    /// </summary>
    private readonly Dictionary<string, Pen> _battingPracticePens = [];

    /// <summary>
    /// Both dash and gap lengths for every velocity range except the last one.
    /// </summary>
    private const double _defaultDashes = 1000d;

    protected override void RenderPitches(DrawingContext context)
    {
        var pitchGroups = PitchGroups;

        // Counts selected pitches in every group, whether that group is visible or not. A
        // selection in a hidden group still dims the unselected pitches of the visible ones.
        var hasSelection = pitchGroups.Any(pg => pg.VisiblePitches.Any(p => p.HasHitFallPosition && !p.IsDisabled && p.IsSelected));
        foreach (var group in pitchGroups.Where(p => p.IsVisible))
        {
            IDisposable? disabledOpacityPusher = null;
            var pitches = group.VisiblePitches.Where(p => p.HasHitFallPosition);
            // Disabled pitches are drawn first at half opacity. The opacity is pushed only once,
            // when the first disabled pitch turns up, so a group with none pushes nothing.
            foreach (var atBatEvent in pitches.Where(p => p.IsDisabled))
            {
                disabledOpacityPusher ??= context.PushOpacity(0.5);
                DrawPitch(context, group, atBatEvent, hasSelection, IsBaseball);
            }
            disabledOpacityPusher?.Dispose();

            IDisposable? opacityPusher = null;
            // Unselected pitches are dimmed only while some pitch is selected. Selected pitches
            // come after this pusher is disposed, so they draw at full opacity on top.
            if (hasSelection)
            {
                opacityPusher = context.PushOpacity(0.5);
            }

            foreach (var atBatEvent in pitches.Where(p => !p.IsDisabled && !p.IsSelected))
            {
                DrawPitch(context, group, atBatEvent, hasSelection, IsBaseball);
            }

            opacityPusher?.Dispose();

            foreach (var atBatEvent in pitches.Where(p => !p.IsDisabled && p.IsSelected))
            {
                DrawPitch(context, group, atBatEvent, hasSelection, IsBaseball);
            }
        }
    }

    private void DrawPitch(DrawingContext context, HMPitchGroup pitchGroup, IAtBatEventEx atBatEvent, bool hasSelection, bool isBaseball)
    {
        // Batting-practice sessions read SessionHitTrajectory instead of the at-bat trajectory and
        // use their own pen cache, so they are handed off completely.
        var isPractice = atBatEvent.AtBatEvent.AtBat.InningHalf.Inning.Game.SessionType == PracticeSessionType.BattingPractice;

        if (isPractice)
        {
            DrawBattingPracticePitch(context, pitchGroup, atBatEvent, hasSelection, isBaseball);
            return;
        }

        var startPoint = atBatEvent.VisualHitFallPositionStart.ToPixels(DesiredSize);
        var endPoint = atBatEvent.VisualHitFallPosition.ToPixels(DesiredSize);

        var hitResult = atBatEvent.AtBatEvent.AtBat.HitTrajectory;
        var brush = pitchGroup.UISettings.HitResultToBrush(hitResult) ?? _pitchFill;

        bool isHit = atBatEvent.IsHit;

        bool isOut = atBatEvent.IsOut;

        var showOutLines = pitchGroup.UISettings.ShowBipOutLines;

        var velocities = PitchVelocityFilter.GetVelocityRanges(isBaseball);

        // The speed is matched to a velocity range. Its position in the list then decides the dash
        // style further down.
        var velRange = velocities.FirstOrFirstOrDefault(s => s.Contains(atBatEvent.AtBatEvent.Speed));
        var velRangeIndex = velocities.IndexOf(velRange);


        var isDropped = hitResult is HitTrajectory.Dropped;
        var isFoul = hitResult is HitTrajectory.Foul;

        var thickness = Thickness;

        var key = $"{hitResult}:{velRange}:{isDropped}:{thickness}";


        // The marker is a rounded square centred on the landing point. With Thickness 1 the radius
        // is 4 and the square is 8 by 8.
        float radius = 4 * (float)thickness;

        var r = new Rect(endPoint - new Point(radius, radius), new Size(2 * radius, 2 * radius));

        if (isOut)
        {
            // Thicker rendering gets a 1-pixel out stroke and a 0.5 deflate. Otherwise the stroke
            // is 0.5 and the deflate 0.2, which keeps the outline inside the marker.
            if (thickness > 0.3)
            {
                _bipOutStroke.Thickness = 1;
                r = r.Deflate(0.5);
            }
            else
            {
                _bipOutStroke.Thickness = .5;
                r = r.Deflate(0.2);
            }
        }

        // A selected pitch gets a distinct cache key, a larger rectangle and a doubled pen width.
        // With Thickness 1 the square grows from 8 to 10 on each side and the pen goes to 2, while
        // the corner radius stays at 4.
        if (hasSelection && atBatEvent.IsSelected)
        {
            key += ":";
            key += ControlsResources.Selected;
            r = r.Inflate((float)thickness);
            thickness *= 2;
        }

        if (!_pens.TryGetValue(key, out var p))
        {
            // Dropped balls use a 5-on, 5-off dash. Any range other than the last gets the long
            // dash pattern. The last range, and a dropped ball that is checked first, keep their
            // own style.
            DashStyle? dashStyle = null;
            if (isDropped)
            {
                dashStyle = new DashStyle([5, 5], 0);
            }
            else if (velRangeIndex < velocities.Length - 1)
            {
                dashStyle = new DashStyle([_defaultDashes, _defaultDashes], 0);
            }
            _pens[key] = p = new Pen(brush, thickness, dashStyle);

        }


        // The landing point is mapped back through the inverse of the zoom. The bounds test then
        // runs against the unzoomed size, so panning or zooming does not change which points count
        // as in bounds.
        var inverseZoomMatrix = ZoomMatrix.HasInverse ? ZoomMatrix.Invert() : Avalonia.Matrix.Identity;
        var transformedEndPoint = endPoint.Transform(inverseZoomMatrix);

        var inBounds = transformedEndPoint.X > 0 && transformedEndPoint.Y > 0
                   && (transformedEndPoint.X < Math.Round(DesiredSize.Width)) && (transformedEndPoint.Y < Math.Round(DesiredSize.Height));

        // Fouls and dropped balls are drawn even when they land outside the chart.
        var shouldDisplay =
             inBounds || isFoul || isDropped;

        // Disabled pitches always use the grey stroke, whatever pen the cache returned.
        var finalStroke = atBatEvent.IsDisabled ? _pitchStroke : p;

        if (!shouldDisplay) { return; }

        void DrawLine()
        {
            context.DrawLine(finalStroke, endPoint, startPoint);
        }


        void DrawPoint()
        {
            // Only hits get a filled circle: green normally, grey when disabled.
            if (isHit)
            {
                var circle = atBatEvent.IsDisabled ? _pitchFill : _pitchCircle;
                context.FillRectangle(circle, r, radius);
            }
        }

        // A foul is filled and then outlined. An out is a line to its start point when out lines
        // are on, and otherwise an outline in the shared out stroke. Any other ball gets a line
        // only when out lines are on.
        if (isFoul)
        {
            DrawPoint();
            context.DrawRectangle(finalStroke, r, radius);
        }
        else if (isOut)
        {
            if (showOutLines)
            {
                DrawLine();
            }
            else
            {
                context.DrawRectangle(_bipOutStroke, r, radius);
            }
        }
        else if (showOutLines)
        {
            DrawLine();
        }
        // Fouls draw their fill in their own branch, so this runs only for the other branches.
        if (!isFoul)
        {
            DrawPoint();
        }
    }

    private void DrawBattingPracticePitch(DrawingContext context, HMPitchGroup pitchGroup, IAtBatEventEx atBatEvent, bool hasSelection, bool isBaseball)
    {
        var startPoint = atBatEvent.VisualHitFallPositionStart.ToPixels(DesiredSize);
        var endPoint = atBatEvent.VisualHitFallPosition.ToPixels(DesiredSize);

        var hitResult = atBatEvent.AtBatEvent.SessionHitTrajectory;
        var brush = pitchGroup.UISettings.HitResultToBrush(hitResult) ?? _pitchFill;

        bool isHit = atBatEvent.IsHit;

        // Follows the same steps as DrawPitch, but with no special stroke or deflate for outs.
        var velocities = PitchVelocityFilter.GetVelocityRanges(isBaseball);
        var velRange = velocities.FirstOrFirstOrDefault(s => s.Contains(atBatEvent.AtBatEvent.Speed));
        var velRangeIndex = velocities.IndexOf(velRange);

        var isDropped = hitResult is HitTrajectory.Dropped;
        var isFoul = hitResult is HitTrajectory.Foul;

        var thickness = Thickness;

        var key = $"{hitResult}:{velRange}:{isDropped}:{thickness}";

        var showOutLines = pitchGroup.UISettings.ShowBipOutLines;

        float radius = 4 * (float)thickness;
        var r = new Rect(endPoint - new Point(radius, radius), new Size(2 * radius, 2 * radius));

        if (hasSelection && atBatEvent.IsSelected)
        {
            key += ":";
            key += ControlsResources.Selected;
            r = r.Inflate((float)thickness);
            thickness *= 2;
        }

        if (!_battingPracticePens.TryGetValue(key, out var p))
        {
            DashStyle? dashStyle = null;
            if (isDropped)
            {
                dashStyle = new DashStyle([5, 5], 0);
            }
            else if (velRangeIndex < velocities.Length - 1)
            {
                dashStyle = new DashStyle([_defaultDashes, _defaultDashes], 0);
            }

            _battingPracticePens[key] = p = new Pen(brush, thickness, dashStyle);
        }

        var inverseZoomMatrix = ZoomMatrix.HasInverse ? ZoomMatrix.Invert() : Avalonia.Matrix.Identity;
        var transformedEndPoint = endPoint.Transform(inverseZoomMatrix);

        var inBounds = transformedEndPoint.X > 0 && transformedEndPoint.Y > 0
                   && (transformedEndPoint.X < Math.Round(DesiredSize.Width)) && (transformedEndPoint.Y < Math.Round(DesiredSize.Height));

        var shouldDisplay = inBounds || isFoul || isDropped;
        if (!shouldDisplay)
        {
            return;
        }

        // Enabled pitches use the cached pen and the green fill. Disabled ones swap both for the
        // grey stroke and grey fill, and the branching is the same.
        if (!atBatEvent.IsDisabled)
        {
            if (isFoul)
            {
                if (isHit)
                {
                    context.FillRectangle(_pitchCircle, r, radius);
                }

                context.DrawRectangle(p, r, radius);
                return;
            }

            if (showOutLines)
            {
                context.DrawLine(p, endPoint, startPoint);
            }

            if (isHit)
            {
                context.FillRectangle(_pitchCircle, r, radius);
            }
        }
        else
        {
            if (isFoul)
            {
                context.DrawRectangle(_pitchStroke, r, radius);
            }
            else
            {
                if (showOutLines)
                {
                    context.DrawLine(_pitchStroke, startPoint, endPoint);
                }

                if (isHit)
                {
                    context.FillRectangle(_pitchFill, r, radius);
                }
            }
        }
    }

    protected override PitchesPresenterBase<IAtBatEventEx, HMPitchGroup>.SelectionSettings GetSelectionSettings()
    {
        // The hit-test box is twice the pitch size scaled by Thickness. It is centred on the
        // pointer below.
        var size = PitchSize * 2 * Thickness;
                

        // Two cells match when they are the same object or share both row and column index. A null
        // cell never matches.
        bool CellEquals(HMCell? c1, HMCell? c2)
        {
            if (c1 == null || c2 == null)
            {
                return false;
            }
            if (c1 == c2)
            {
                return true;
            }
            bool row = c1.Row.Index == c2.Row.Index;
            bool col = c1.Column.Index == c2.Column.Index;
            return row && col;
        }

        // True when either side is null, or when the first index is not greater than the second. A
        // null corner therefore leaves that side of the range open.
        bool CellByIndex(HMGridDefinitionBase? c1, HMGridDefinitionBase? c2)
        {
            if (c1 == null || c2 == null)
            {
                return true;
            }
            if (c1 == c2)
            {
                return true;
            }
            if (c1.Index > c2.Index)
            {
                return false;
            }
            return !(c1.Index > c2.Index);
        }

        return new PitchesPresenterBase<IAtBatEventEx, HMPitchGroup>.SelectionSettings
        {
            GetPitchPositionForSelection = p =>
                p.VisualHitFallPosition.ToPixels(DesiredSize),
            GetSelectionRectFromPointerPoint = p =>
               new Rect(p, size).Translate(new(-size.Width / 2, -size.Height / 2)),

            GetGroupsForPoint = (p, r) =>
            {
                // Looks up the cell under each corner of the small pointer box. A group is kept
                // when its cell matches any of the four, so a box that straddles a cell border
                // checks the groups on both sides.
                var ctl = HMGrid.GetCellForPoint(r.TopLeft);
                var ctr = HMGrid.GetCellForPoint(r.TopRight);
                var cbl = HMGrid.GetCellForPoint(r.BottomLeft);
                var cbr = HMGrid.GetCellForPoint(r.BottomRight);
                return PitchGroups.Where(pg =>
                   CellEquals(pg.Cell, ctl) ||
                   CellEquals(pg.Cell, ctr) ||
                   CellEquals(pg.Cell, cbl) ||
                   CellEquals(pg.Cell, cbr));
            },

            GetGroupsForManySelections = r =>
            {
                // The corner cells bound an inclusive row and column range. For example, corners
                // in rows 2 to 4 and columns 1 to 3 keep a visible group at row 3, column 2 and
                // reject one at row 5. The range only narrows the candidates; it is not a
                // per-pitch test.
                var ctl = HMGrid.GetCellForPoint(r.TopLeft, false);
                var ctr = HMGrid.GetCellForPoint(r.TopRight, false);
                var c = HMGrid.GetCellForPoint(r.BottomLeft, false);
                var e = HMGrid.GetCellForPoint(r.BottomRight, false);

                return
                PitchGroups
                    .Where(pg => pg.IsVisible &&
                     CellByIndex(ctl?.Row, pg.Cell?.Row) && CellByIndex(pg.Cell?.Row, c?.Row) &&

                     CellByIndex(ctl?.Column, pg.Cell?.Column) && CellByIndex(pg.Cell?.Column, ctr?.Column)).SelectMany(sm => sm.VisiblePitches);
            }
        };

    }
    protected override void EnableRenderCaching()
    {
        // not needed for batting practice in our opinion
    }

    protected override List<IAtBatEventEx> GetPitchesFromSelection(Rect area)
    {
        var settings = GetSelectionSettings();
        // The cell range gives only candidates. Each pitch is then kept only if its landing pixel
        // lies inside the area itself.
        return [.. settings.GetGroupsForManySelections(area).Where(g => area.Contains(settings.GetPitchPositionForSelection(g)))];
    }
}
