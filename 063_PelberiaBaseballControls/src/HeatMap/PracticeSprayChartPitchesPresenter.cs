/*
 * Draws practice-session batted balls as spray-chart marks on a heat map and supplies the
 * hit-testing used to select them. RenderPitches walks each visible pitch group and hands the
 * events that have a hit fall position to DrawPitch in three layers: disabled events first, then
 * unselected ones, then selected ones, so selected marks end up on top. DrawPitch converts
 * positions to pixels against DesiredSize, takes a brush from the group's UI settings and a pen
 * from a cache shared across calls, and draws either a line with an optional dot or a rounded
 * outline for fouls. GetSelectionSettings builds the lambdas that map pointer rectangles to grid
 * cells and pitches, and GetPitchesFromSelection reuses them for area selection.
 */
using Avalonia;
using Avalonia.Media;
using Pelberia.Baseball.Controls.HeatMap.Zones;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Core.HeatMap;
using System;
using System.Collections.Generic;
using System.Linq;
using static Pelberia.Baseball.Model.MultiGame.VisualFilters.PitchVelocityFilter;
using static Pelberia.Baseball.Controls.HeatMap.Zones.FieldZonesControl;

namespace Pelberia.Baseball.Controls.HeatMap
{
    public class PracticeSprayChartPitchesPresenter : PitchesPresenterBase<IPracticeAtBatEventEx, HMPracticePitchGroup>
    {
        /// <summary>
        /// Used as both dash and gap length for the dash pattern given to every velocity range
        /// except the last one.
        /// </summary>
        private const double _defaultDashes = 1000;

        private readonly IBrush _pitchCircle = Brushes.LightGreen;
        private readonly IBrush _pitchFill = Brushes.LightGray;
        /// <summary>
        /// Pen cache keyed by trajectory, velocity range, pitches-away flag, thickness and
        /// selection state; entries are only added here, so each distinct key reuses one Pen across
        /// renders.
        /// </summary>
        private readonly Dictionary<string, Pen> _pens = new Dictionary<string, Pen>();
        /// <summary>
        /// Outline and line pen for disabled events.
        /// </summary>
        private readonly Pen _pitchStroke = new Pen(Brushes.LightGray);

        public PracticeSprayChartPitchesPresenter()
            : base(false)
        {
        }

        protected override void RenderPitches(DrawingContext context)
        {
            IEnumerable<HMPracticePitchGroup> r = PitchGroups;
            // Computed over all groups, hidden ones included, before the loop so every group dims
            // its unselected marks the same way.
            bool hasSelection = r.Any(pg => pg.VisiblePitches.Any(p => p.HasHitFallPosition && !p.IsDisabled && p.IsSelected));

            foreach (HMPracticePitchGroup pitchGroup in r.Where(p => p.IsVisible))
            {
                IPracticeAtBatEventEx[] atBatEvents = pitchGroup.VisiblePitches.Where(p => p.HasHitFallPosition).ToArray();

                // Opacity is pushed lazily on the first disabled event, so a group with none
                // pushes nothing; disposing pops it before the next layer is drawn.
                IDisposable? opacity = null;
                foreach (IPracticeAtBatEventEx atBatEvent in atBatEvents.Where(p => p.IsDisabled))
                {
                    if (opacity is null) opacity = context.PushOpacity(0.5);
                    DrawPitch(context, pitchGroup, atBatEvent, hasSelection, IsBaseball);
                }
                opacity?.Dispose();

                opacity = null;
                // When anything is selected, unselected enabled marks are drawn at half opacity,
                // and the pop below lets the selected layer draw at full opacity.
                if (hasSelection) opacity = context.PushOpacity(0.5);

                foreach (IPracticeAtBatEventEx atBatEvent in atBatEvents.Where(p => !p.IsDisabled && !p.IsSelected))
                {
                    DrawPitch(context, pitchGroup, atBatEvent, hasSelection, IsBaseball);
                }
                opacity?.Dispose();

                foreach (IPracticeAtBatEventEx atBatEvent in atBatEvents.Where(p => !p.IsDisabled && p.IsSelected))
                {
                    DrawPitch(context, pitchGroup, atBatEvent, hasSelection, IsBaseball);
                }
            }
        }

        private void DrawPitch(DrawingContext context, HMPracticePitchGroup pitchGroup, IPracticeAtBatEventEx atBatEvent, bool hasSelection, bool isBaseball)
        {
            Point startPoint = atBatEvent.VisualHitFallPositionStart.ToPixels(DesiredSize);
            Point hitPoint = atBatEvent.VisualHitFallPosition.ToPixels(DesiredSize);
            HitTrajectory hitTrajectory = atBatEvent.Pitch.SessionHitTrajectory;

            IBrush pitchStroke = pitchGroup.UISettings.HitResultToBrush(hitTrajectory) ?? _pitchFill;
            bool isHit = atBatEvent.IsHit;

            // The matched range's position decides the dash style: a range that is not the last
            // one gets the long dashes, while the last one stays solid.
            Range<double>[] velocityRanges = GetVelocityRanges(isBaseball);
            Range<double>? visualPitchVelocityRange = velocityRanges.FirstOrFirstOrDefault(s => s.Contains(atBatEvent.Pitch.Speed));
            int pitchVelocityIndex = velocityRanges.IndexOf(visualPitchVelocityRange);

            bool usePitchesAwayColor = hitTrajectory == HitTrajectory.PitchesAway;
            bool isFoulBall = hitTrajectory == HitTrajectory.Foul;

            double thickness = Thickness;
            // Brush is not part of the key, so pens are shared by everything that agrees on these
            // four values.
            string key = $"{hitTrajectory}:{visualPitchVelocityRange}:{usePitchesAwayColor}:{thickness}";

            // For thickness 1.5, s is 6 and the area is a 12 by 12 square centred on the hit
            // point; with corner radius s it draws as a circle.
            float s = 2 * 2 * (float)thickness; // 2 -> radius
            Rect area = new Rect(hitPoint - new Point(s, s), new Size(2 * s, 2 * s));

            // Selected marks get a distinct cache key, an area grown by thickness on each side and
            // a doubled pen width; for thickness 1, the 8 by 8 area becomes 10 by 10 with a 2-wide
            // pen.
            if (hasSelection && atBatEvent.IsSelected)
            {
                key += ":";
                key += ControlsResources.Selected;
                area = area.Inflate((float)thickness);
                thickness *= 2;
            }

            if (!_pens.TryGetValue(key, out Pen? pen))
            {
                DashStyle? style = null;
                if (usePitchesAwayColor)
                {
                    // Pitches-away uses short 5-on, 5-off dashes, and this check comes first, so
                    // it wins over the velocity-based style.
                    style = new DashStyle([5, 5], 0);
                }
                else if (pitchVelocityIndex < velocityRanges.Length - 1)
                {
                    style = new DashStyle([_defaultDashes, _defaultDashes], 0);
                }

                _pens[key] = pen = new Pen(pitchStroke, thickness, style);
            }

            // The hit point is mapped back through the inverse zoom; a non-invertible zoom falls
            // back to identity, so no mapping is applied.
            Matrix ZoomMatrix = this.ZoomMatrix.HasInverse ? this.ZoomMatrix.Invert() : Matrix.Identity;

            Point inside = hitPoint.Transform(ZoomMatrix);

            // Bounds are strict and use the rounded size, so points exactly on an edge count as
            // outside.
            bool isInside = inside.X > 0 && inside.Y > 0 && inside.X < Math.Round(DesiredSize.Width) && inside.Y < Math.Round(DesiredSize.Height);

            // Fouls and pitches-away are drawn wherever they land; every other trajectory is drawn
            // only when inside.
            if ((isInside && !usePitchesAwayColor) || isFoulBall || usePitchesAwayColor)
            {
                if (!atBatEvent.IsDisabled)
                {
                    // draw stroke
                    if (isFoulBall)
                    {
                        if (isHit) context.FillRectangle(_pitchCircle, area, s);
                        context.DrawRectangle(pen, area, s);
                    }
                    else
                    {
                        context.DrawLine(pen, hitPoint, startPoint);
                        if (isHit) context.FillRectangle(_pitchCircle, area, s);
                    }
                }
                else
                {
                    // draw stroke.
                    if (isFoulBall)
                    {
                        // Disabled events ignore the cached pens and velocity dashes and use the
                        // fixed light gray pen and fill instead.
                        context.DrawRectangle(_pitchStroke, area, s);
                    }
                    else
                    {
                        context.DrawLine(_pitchStroke, startPoint, hitPoint);
                    }

                    // draw background.
                    if (isHit)
                    {
                        context.FillRectangle(_pitchFill, area, s);
                    }
                }
            }
        }

        protected override SelectionSettings GetSelectionSettings()
        {
            // Side length of the square hit area around the pointer, scaled by pitch size and
            // current line thickness.
            Size size = PitchSize * 2 * Thickness;

            // Cells match by row and column index, not by reference alone, and a null on either
            // side never matches.
            Func<HMCell, HMCell, bool> cellEquals = (c1, c2) =>
            {
                if (c1 is null || c2 is null) { return false; }
                if (ReferenceEquals(c1, c2)) { return true; }
                int i1 = c1.Row.Index;
                int i2 = c2.Row.Index;
                int j1 = c1.Column.Index;
                int j2 = c2.Column.Index;
                return (i1 == i2) && (j1 == j2);
            };

            // With a null argument it returns false, so when a corner lies on no cell every group
            // is excluded.
            Func<HMGridDefinitionBase, HMGridDefinitionBase, bool> cellByIndex = (c1, c2) =>
            {
                if (c1 is null || c2 is null) { return false; }
                if (ReferenceEquals(c1, c2)) { return true; }
                return c1.Index >= c2.Index || c1.Index <= c2.Index;
            };

            SelectionSettings r = new SelectionSettings()
            {
                GetPitchPositionForSelection = p => p.VisualHitFallPosition.ToPixels(DesiredSize),
                GetSelectionRectFromPointerPoint = p => new Rect(p, size).Translate(new Vector(-size.Width / 2, -size.Height / 2)),
                GetGroupsForPoint = (p, r) =>
                {
                    // Looks up the cell under each corner of the pointer rectangle; a group is
                    // returned if its cell matches any corner.
                    HMCell? ctl = HMGrid.GetCellForPoint(r.TopLeft);
                    HMCell? ctr = HMGrid.GetCellForPoint(r.TopRight);
                    HMCell? cbl = HMGrid.GetCellForPoint(r.BottomLeft);
                    HMCell? cbr = HMGrid.GetCellForPoint(r.BottomRight);
                    return PitchGroups.Where(pg => cellEquals(pg.Cell, ctl) || cellEquals(pg.Cell, ctr) || cellEquals(pg.Cell, cbl) || cellEquals(pg.Cell, cbr));
                },
                GetGroupsForManySelections = r =>
                {
                    // Returns all visible pitches of visible groups when the row and column checks
                    // hold; GetPitchesFromSelection then narrows these by position.
                    HMCell? ctl = HMGrid.GetCellForPoint(r.TopLeft, false);
                    HMCell? ctr = HMGrid.GetCellForPoint(r.TopRight, false);
                    HMCell? c = HMGrid.GetCellForPoint(r.BottomLeft, false);
                    HMCell? cb = HMGrid.GetCellForPoint(r.BottomRight, false);
                    return PitchGroups.Where(pg => pg.IsVisible && cellByIndex(ctl?.Row, ctr?.Row) && (cellByIndex(ctl?.Column, ctr?.Column))).SelectMany(sm => sm.VisiblePitches);
                }
            };

            
            return r;
        }

        /// <summary>
        /// Overrides the base method with an empty body, so no caching setup runs for this
        /// presenter.
        /// </summary>
        protected override void EnableRenderCaching()
        {
        }

        protected override List<IPracticeAtBatEventEx> GetPitchesFromSelection(Rect area)
        {
            // Settings are rebuilt on each call so that size and DesiredSize reflect current
            // values; only pitches whose hit fall pixel lies inside the area are kept.
            SelectionSettings selectionSettings = GetSelectionSettings();
            return selectionSettings.GetGroupsForManySelections(area).Where(g => area.Contains(selectionSettings.GetPitchPositionForSelection(g))).ToList();
        }
    }
}
