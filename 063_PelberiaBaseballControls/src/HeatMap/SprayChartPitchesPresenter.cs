/*
 * Draws where each ball in play landed for every shown pitch group, and lets the user select those
 * landing points. RenderPitches draws each group in three passes: disabled events at half opacity,
 * then unselected events (faded while anything is selected), then selected events last so they sit
 * on top. DrawPitch picks the mark for one event and reuses pens from a dictionary keyed by
 * everything that shapes a pen. The selection settings find candidate groups from the grid cells
 * under a rectangle's corners, and GetPitchesFromSelection narrows them to events whose landing
 * point lies inside the area.
 */
using Avalonia;
using Avalonia.Media;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using VisualFilters = Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Core.HeatMap;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Controls.HeatMap;


public class SprayChartPitchesPresenter : MultiGamePitchesPresenter
{
    /// <summary>
    /// The fields below are shared by every event drawn; _bipOutStroke has its thickness rewritten
    /// on each out.
    /// </summary>
    private IBrush _pitchCircle = Brushes.LightGreen;
    private IBrush _pitchFill = Brushes.LightGray;
    private Pen _pitchStroke = new Pen(Brushes.LightGray, 1);
    private Pen _bipOutStroke = new Pen(Brushes.LightGreen, 1);
    const double _defaultDashes = 1000;
    Dictionary<string, Pen> _pens = new();

    protected override void RenderPitches(DrawingContext context)
    {
        // True when any shown group has an enabled, selected event with a landing point; then
        // unselected events fade and selected marks grow.
        var groupsWithSelections = PitchGroups.Any(pg => pg.VisiblePitches.Any(p => p.HasHitFallPosition && p.IsDisabled == false && p.IsSelected == true));
        foreach (var pitchGroup in PitchGroups.Where(p => p.IsVisible))
        {
            IDisposable? opacity = null;
            var atBatEvents = pitchGroup.VisiblePitches.Where(p => p.HasHitFallPosition);
            var disabled = atBatEvents.Where(p => p.IsDisabled == true);
            foreach (var atBatEvent in disabled)
            {
                // Opacity is pushed only when the group has at least one disabled event, and only
                // once for all of them.
                if (opacity == null)
                {
                    opacity = context.PushOpacity(0.5);
                }

                DrawPitch(context, pitchGroup, atBatEvent, groupsWithSelections, IsBaseball);
            }
            // Popped before the next pass so the disabled fade does not stack with the selection
            // fade.
            opacity?.Dispose();
            opacity = null;

            if (groupsWithSelections)
            {
                opacity = context.PushOpacity(0.5);
            }

            var unselected = atBatEvents.Where(p => p.IsDisabled == false && p.IsSelected == false);
            foreach (var atBatEvent in unselected)
            {
                DrawPitch(context, pitchGroup, atBatEvent, groupsWithSelections, IsBaseball);
            }
            opacity?.Dispose();

            // Drawn after the fade is popped, so selected marks stay at full opacity above the
            // rest.
            var selected = atBatEvents.Where(p => p.IsDisabled == false && p.IsSelected == true);
            foreach (var atBatEvent in selected)
            {
                DrawPitch(context, pitchGroup, atBatEvent, groupsWithSelections, IsBaseball);
            }
        }
    }

    private void DrawPitch(DrawingContext context, HMPitchGroup pitchGroup, IAtBatEventEx atBatEvent, bool hasSelection, bool isBaseball)
    {
        var startPoint = atBatEvent.VisualHitFallPositionStart.ToPixels(DesiredSize);
        var endPoint = atBatEvent.VisualHitFallPosition.ToPixels(DesiredSize);
        var bipType = atBatEvent.AtBatEvent.AtBat.HitTrajectory;
        // Falls back to the light gray fill when the group's settings give no brush for this
        // trajectory.
        var colorBrush = pitchGroup.UISettings.HitResultToBrush(bipType) ?? _pitchFill;
        var isHit = atBatEvent.IsHit;
        var isOut = atBatEvent.IsOut;
        var showBipOutLines = pitchGroup.UISettings.ShowBipOutLines;

        var ranges = VisualFilters.PitchVelocityFilter.GetVelocityRanges(isBaseball);
        // rangeIndex decides the dash pattern below: every speed range except the last gets the
        // long dash.
        var currentRange = ranges.FirstOrFirstOrDefault(s => s.Contains(atBatEvent.AtBatEvent.Speed));
        var rangeIndex = Helpers.IndexOf(ranges, currentRange);

        var showDashed = bipType == HitTrajectory.Popup;
        var showSolid = bipType == HitTrajectory.GroundBall;

        double time = this.Thickness;
        // Pens are cached per trajectory, speed range, dash flag, width and brush, so each distinct
        // combination builds its pen only once.
        string penKey = $"{bipType}:{currentRange}:{showDashed}:{time}:{colorBrush.GetHashCode()}";
        // The box is centred on the landing point; with a thickness of 1.5 the radius is 6 and the
        // box is 12 by 12.
        var radius = 4 * (float)time;

        var r = new Rect(endPoint - new Point(radius, radius), new Size(2 * radius, 2 * radius));
        // Outs shrink the box so the out outline stays inside it: 0.5 per side with a 1 pixel
        // stroke when thickness is over 0.3, otherwise 0.2 with a 0.5 stroke.
        if (isOut)
        {
            if (time > 0.3)
            {
                _bipOutStroke.Thickness = 1;
                r = r.Deflate(0.5);
            }
            else
            {
                _bipOutStroke.Thickness = 0.5;
                r = r.Deflate(0.2);
            }
        }

        // Selected events get their own cache entry, a box grown by the thickness on each side and
        // a doubled width; at thickness 1 the pen is 2 wide.
        if (hasSelection && atBatEvent.IsSelected)
        {
            penKey += ":";
            penKey += ControlsResources.Selected;

            r = r.Inflate((float)time);
            time *= 2;
        }

        if (!_pens.TryGetValue(penKey, out var pen))
        {
            DashStyle? dashStyle = null;

            // Popups get a 5 on, 5 off dash whatever their speed; only the last speed range is
            // left solid.
            if (showDashed)
            {
                dashStyle = new DashStyle(new double[] { 5, 5 }, 0);
            }
            else if (rangeIndex < ranges.Length - 1)
            {
                dashStyle = new DashStyle(new double[] { _defaultDashes, _defaultDashes }, 0);
            }

            _pens[penKey] = pen = new Pen(colorBrush, time, dashStyle);
        }


        // The landing point is mapped back through the inverse zoom to test whether it lies inside
        // the control; a zoom with no inverse is treated as none.
        var invert = ZoomMatrix.HasInverse ? ZoomMatrix.Invert() : Matrix.Identity;
        var currentPitchPoint = endPoint.Transform(invert);
        var isInView = currentPitchPoint.X > 0 && currentPitchPoint.Y > 0 && currentPitchPoint.X < Math.Round(DesiredSize.Width) && currentPitchPoint.Y < Math.Round(DesiredSize.Height);
        // Grounders and popups are drawn even outside the view; other events are skipped there.
        var shouldDraw = isInView || showSolid || showDashed;

        // Disabled events ignore the cached pen and use the plain gray stroke.
        var finalStroke = atBatEvent.IsDisabled ? _pitchStroke : pen;

        if (shouldDraw)
        {
            // Grounders draw an outlined box instead of a line, the hit marker first so the outline
            // draws over it.
            if (showSolid)
            {
                DrawMakeOut();
                context.DrawRectangle(finalStroke, r, radius);
            }
            else if (isOut)
            {
                // An out shows either a line from start to landing point or an outlined box in the
                // out stroke.
                if (showBipOutLines)
                {
                    DrawBinOutLine();
                }
                else
                {
                    context.DrawRectangle(_bipOutStroke, r, radius);
                }
            }
            else if (showBipOutLines)
            {
                DrawBinOutLine();
            }

            // Grounders drew their hit marker in their own branch.
            if (!showSolid)
            {
                DrawMakeOut();
            }
        }

        // Only hits are filled; disabled hits use the gray fill instead of the green one.
        void DrawMakeOut()
        {
            // hit
            if (isHit)
            {
                var makeOutBrush = atBatEvent.IsDisabled ? _pitchFill : _pitchCircle;
                context.FillRectangle(makeOutBrush, r, radius);
            }
        }

        void DrawBinOutLine()
        {
            context.DrawLine(finalStroke, endPoint, startPoint);
        }
    }

    protected override SelectionSettings GetSelectionSettings()
    {
        // The selection square is centred on the pointer; a PitchSize of 4 by 4 at thickness 1
        // gives an 8 by 8 square.
        var size = PitchSize * 2 * Thickness;

        // Two cells match when they are the same object or share row and column index; a null cell
        // never matches.
        var cellEquals = (HMCell c1, HMCell c2) =>
        {
            if (c1 == null || c2 == null)
                return false;

            if (c1 == c2)
                return true;

            var row = c1.Row.Index == c2.Row.Index;
            var column = c1.Column.Index == c2.Column.Index;
            return row && column;
        };

        var cellByIndex = (HMGridDefinitionBase c1, HMGridDefinitionBase c2) =>
        {
            if (c1 == null || c2 == null)
                return false;
            if (c1 == c2)
                return true;

            return c1.Index >= c2.Index || c1.Index <= c2.Index;
        };

        return new SelectionSettings
        {
            GetPitchPositionForSelection = (p) => p.VisualHitFallPosition.ToPixels(DesiredSize),
            GetSelectionRectFromPointerPoint = (p) => new Rect(p, size).Translate(new Vector(-size.Width / 2, -size.Height / 2)),
            GetGroupsForPoint = (point, r) =>
            {
                // A group is a candidate when its cell equals the cell under any of the four
                // corners.
                var ctl = HMGrid.GetCellForPoint(r.TopLeft, true);
                var ctr = HMGrid.GetCellForPoint(r.TopRight, true);
                var cbl = HMGrid.GetCellForPoint(r.BottomLeft, true);
                var cbr = HMGrid.GetCellForPoint(r.BottomRight, true);
                var groups = PitchGroups.Where(pg => cellEquals(pg.Cell, ctl) || cellEquals(pg.Cell, ctr) || cellEquals(pg.Cell, cbl) || cellEquals(pg.Cell, cbr));
                return groups;
            },
            GetGroupsForManySelections = (r) =>
            {
                var ctl = HMGrid.GetCellForPoint(r.TopLeft, false);
                var ctr = HMGrid.GetCellForPoint(r.TopRight, false);
                var cbl = HMGrid.GetCellForPoint(r.BottomLeft, false);
                var cbr = HMGrid.GetCellForPoint(r.BottomRight, false);
                // The filter does not look at each group's own cell. So whenever both top corners
                // resolve, the shown pitches of every shown group pass through to the exact
                // containment test.
                var data = PitchGroups.Where(pg => pg.IsVisible && cellByIndex(ctl?.Row, ctr?.Row) && cellByIndex(ctl?.Column, ctr?.Column))
                                      .SelectMany(sm => sm.VisiblePitches);
                return data;
            }
        };
    }


    /// <summary>
    /// Left empty and without a base call, so no caching is set up for this presenter.
    /// </summary>
    protected override void EnableRenderCaching()
    {
        // Do not cache
    }

    protected override List<IAtBatEventEx> GetPitchesFromSelection(Rect area)
    {
        var settings = GetSelectionSettings();

        // The exact test keeps only events whose landing point in pixels lies inside the area, and
        // returns them as a new list.
        var data = settings.GetGroupsForManySelections(area)
                           .Where(g => area.Contains(settings.GetPitchPositionForSelection(g))).ToList();

        return data;
    }
}
