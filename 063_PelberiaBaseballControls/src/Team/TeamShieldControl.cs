using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Baseball.Controls.Team
{
    /// <summary>
    /// The shield mark shown beside a team's name: a shield outline of the given Size (in its own
    /// units); the plain mark, as the team art is not in the tree (Scale is kept for the callers).
    /// </summary>
    public class TeamShieldControl : Control
    {
        public static readonly StyledProperty<double> ScaleProperty =
            AvaloniaProperty.Register<TeamShieldControl, double>(nameof(Scale), 1d);

        public static readonly StyledProperty<Size> SizeProperty =
            AvaloniaProperty.Register<TeamShieldControl, Size>(nameof(Size), new Size(20, 20));

        static TeamShieldControl() => AffectsMeasure<TeamShieldControl>(SizeProperty);

        public double Scale { get => GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }

        public Size Size { get => GetValue(SizeProperty); set => SetValue(SizeProperty, value); }

        protected override Size MeasureOverride(Size availableSize) => Size;

        public override void Render(DrawingContext context)
        {
            var (w, h) = (Bounds.Width, Bounds.Height);
            var shield = new StreamGeometry();
            using (var g = shield.Open())
            {
                g.BeginFigure(new Point(0, 0), true);
                g.LineTo(new Point(w, 0));
                g.LineTo(new Point(w, h * 0.55));
                g.LineTo(new Point(w / 2, h));
                g.LineTo(new Point(0, h * 0.55));
                g.EndFigure(true);
            }
            context.DrawGeometry(Brushes.LightGray, new Pen(Brushes.Gray, 1), shield);
        }
    }
}
