/*
 * Draws a dashed background grid for an HMGrid inside its output inner rectangle: one vertical
 * line per column boundary and one horizontal line per row boundary. It also draws darker dashed
 * axes through the pixel position of unit point (0,0). The visual is re-rendered when the HMGrid
 * property is replaced. The constructor also builds five small TextBlock labels. Through a
 * ReactiveUI subscription on HMGrid.OutputSettings, it recomputes each label's text in unit
 * coordinates and its canvas offsets whenever the settings change.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using System;
using Pelberia.Core.HeatMap;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.VisualTree;
using ReactiveUI;
using System.Collections.Generic;

namespace Pelberia.Baseball.Controls
{
    public class HMGridBackgroundPresenter : Decorator
    {
        public static readonly DirectProperty<HMGridBackgroundPresenter, HMGrid> HMGridProperty =
            AvaloniaProperty.RegisterDirect<HMGridBackgroundPresenter, HMGrid>(
                nameof(HMGrid),
                p => p.HMGrid,
                (p, v) => p.HMGrid = v);


        private HMGrid _hmGrid;
        public HMGrid HMGrid
        {
            get => _hmGrid;

            set => SetAndRaise(HMGridProperty, ref _hmGrid, value);
        }

        static HMGridBackgroundPresenter()
        {
            // Invalidates the visual when HMGrid is replaced, so Render runs again; this
            // registration does not react to changes inside the same grid object.
            AffectsRender<HMGridBackgroundPresenter>(HMGridProperty);
        }

        public Pen LinePen { get; private set; }
        public Pen CentralAxisPen { get; private set; }
        private void OnHMGridChanged()
        {

        }
        private List<TextBlock> _points = new List<TextBlock>();
        public HMGridBackgroundPresenter()
        {
            // The pens are created once here and reused by every Render call.
            LinePen = new Pen(Brushes.LightGray, 1, DashStyle.Dash);
            CentralAxisPen = new Pen(Brushes.Black, 1, DashStyle.Dash);

            // Each Tag picks the label's anchor in the subscription below; Canvas offsets start as
            // NaN, meaning unset, until settings arrive.
            foreach (var tag in new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight", "Center" })
            {
                var tb = new TextBlock { FontSize = 8, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Tag = tag };
                Canvas.SetTop(tb, double.NaN);
                Canvas.SetLeft(tb, double.NaN);
                _points.Add(tb);
            }

            // Emits the value found at the HMGrid.OutputSettings path; a null value leaves the
            // labels untouched.
            this.WhenAny(p => p.HMGrid.OutputSettings, v => v.Value)
            .Subscribe(v =>
            {
                if (v == null) return;
                foreach (var tb in _points)
                {
                    // sp is the point whose unit coordinates become the label text, and op is the
                    // label's canvas offset; tp and lp default to Top and Left and switch to
                    // Bottom or Right for anchors on those edges.
                    Point sp, op;
                    AttachedProperty<double> tp = Canvas.TopProperty;
                    AttachedProperty<double> lp = Canvas.LeftProperty;
                    switch (tb.Tag as string)
                    {
                        case "TopRight":
                            sp = op = HMGrid.OutputSettings.InnerRect.TopRight;
                            // Offset is measured from the right edge: e.g. outer right 400 and
                            // inner right 380 give Canvas.Right 20.
                            op = op.WithX( HMGrid.OutputSettings.OuterRect.Right- op.X);
                            lp = Canvas.RightProperty;
                            break;
                        case "BottomLeft":
                            sp = op = HMGrid.OutputSettings.InnerRect.BottomLeft;
                            op = op.WithY(HMGrid.OutputSettings.OuterRect.Bottom - op.Y);
                            tp = Canvas.BottomProperty;
                            break;
                        case "BottomRight":
                            sp = HMGrid.OutputSettings.InnerRect.BottomRight;
                            // Point subtraction gives the gap between the inner and outer
                            // bottom-right corners, used as both the Bottom and the Right offset.
                            op = HMGrid.OutputSettings.OuterRect.BottomRight-sp;
                            tp = Canvas.BottomProperty;
                            lp = Canvas.RightProperty;
                            break;
                        case "Center":
                            // The centre label sits at the pixel position of unit origin, so its
                            // text shows (0,0) after a round trip through both conversions.
                            op = sp = HMGrid.FromUnitsToPixels(new Point(0, 0));
                            break;
                        default:
                            op = sp = HMGrid.OutputSettings.InnerRect.TopLeft;
                            break;
                    }
                    tb.Text = $"({HMGrid.FromPixelsToUnits(sp)})";
                    tb.SetValue(tp, op.Y);
                    tb.SetValue(lp, op.X);
                }
            });
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return base.ArrangeOverride(finalSize);
        }

        public override void Render(DrawingContext context)
        {
            // Nothing is drawn while hidden or before output settings exist, but base.Render still
            // runs.
            if (IsVisible && HMGrid?.OutputSettings != null)
            {
                var topLeft = HMGrid.OutputSettings.InnerRect.TopLeft;
                var botRight = HMGrid.OutputSettings.InnerRect.BottomRight;
                var cols = HMGrid.OutputSettings.ColWidth;
                var rows = HMGrid.OutputSettings.RowHeight;

                var x = 0.0;

                // ColCount + 1 lines bound ColCount columns; x accumulates widths, and once
                // ColWidth runs out its last entry repeats, so it needs at least one entry. E.g.
                // widths [10,20] with 3 columns draw lines at 0, 10, 30 and 50.
                for (var i = 0; i < HMGrid.InputSettings.ColCount + 1; ++i)
                {
                    context.DrawLine(LinePen, new Point(topLeft.X + x, topLeft.Y), new Point(topLeft.X + x, botRight.Y));
                    x += i < cols.Length ? cols[i] : cols[^1];
                }
                var y = 0.0;

                // Rows follow the same rule, using RowHeight.
                for (var i = 0; i < HMGrid.InputSettings.RowCount + 1; ++i)
                {
                    context.DrawLine(LinePen, new Point(topLeft.X, topLeft.Y + y), new Point(botRight.X, topLeft.Y + y));
                    y += i < rows.Length ? rows[i] : rows[^1];
                }
                // The axes cross at the pixel position of unit (0,0) and span the inner
                // rectangle's full width and height.
                var o = HMGrid.FromUnitsToPixels(new Point(0, 0));
                context.DrawLine(CentralAxisPen, new Point(topLeft.X, o.Y), new Point(botRight.X, o.Y));
                context.DrawLine(CentralAxisPen, new Point(o.X, topLeft.Y), new Point(o.X, botRight.Y));
            }
            base.Render(context);
        }
    }
}
