/*
 * Places a small ellipse named pitch at a point given relative to the control's laid-out size,
 * optionally mirrored through the centre. The static constructor routes changes to the position,
 * the mirror flag and Bounds to one handler, which resizes the ellipse and sets its Canvas
 * offsets, so it follows both new data and resizes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Utilities;
using Pelberia.Baseball.UIModel;

namespace Pelberia.Baseball.Controls;

public partial class PitchPositionControl : UserControl
{
    internal global::Avalonia.Controls.Shapes.Ellipse pitch;

    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        pitch = nameScope?.Find<global::Avalonia.Controls.Shapes.Ellipse>("pitch");
    }

    public static readonly DirectProperty<PitchPositionControl, bool> MirrorPositionProperty =
        AvaloniaProperty.RegisterDirect<PitchPositionControl, bool>(nameof(MirrorPosition),
        o => o._mirrorPosition,
        (o, v) => o.MirrorPosition = v);

    private bool _mirrorPosition = false;

    private RelativePoint _pitchPosition;
    public static readonly DirectProperty<PitchPositionControl, RelativePoint> PitchPositionProperty =
        AvaloniaProperty.RegisterDirect<PitchPositionControl, RelativePoint>(nameof(PitchPosition),
            o => o.PitchPosition,
            (o, v) => o.PitchPosition = v);

#pragma warning disable CS8618 // Non-nullable field must contain a value when exiting constructor
    public PitchPositionControl()
#pragma warning restore CS8618 // Non-nullable field must contain a value when exiting constructor
    {
        InitializeComponent();
    }

    static PitchPositionControl()
    {
        PitchPositionProperty.Changed.AddClassHandlerForPropertyValue<PitchPositionControl>(x => x.OnPitchPositionChanged());
        BoundsProperty.Changed.AddClassHandlerForPropertyValue<PitchPositionControl>(x => x.OnPitchPositionChanged());
        MirrorPositionProperty.Changed.AddClassHandlerForPropertyValue<PitchPositionControl>(x => x.OnPitchPositionChanged());
    }

    private void OnPitchPositionChanged()
    {
        // Returns until InitializeComponent has found the ellipse, so changes raised during XAML
        // loading, or with no element named pitch, are ignored.
        if (pitch is null) return;

        // Uses the laid-out size, so the dot lands on the image whether or not Width and Height
        // are set.
        var pos = PitchPosition.ToPixels(Bounds.Size);
        
        if( MirrorPosition)
        {
            // Reflecting both axes turns the point 180 degrees about the centre: with Bounds
            // 200x100, relative (0.25, 0.5) becomes (50, 50) and then (150, 50).
            pos = new Point(Bounds.Width - pos.X, Bounds.Height - pos.Y);
        }
        
        // The diameter is 10% of the width, here 20; subtracting half of it below centres the
        // ellipse on pos, giving Left 140 and Top 40.
        pitch.Width = 10 * Bounds.Width / 100;
        pitch.Height = pitch.Width;

        Canvas.SetLeft(pitch, pos.X - pitch.Width / 2);
        Canvas.SetTop(pitch, pos.Y - pitch.Height / 2);
        pitch.IsVisible = true;
    }

    public bool MirrorPosition
    {
        get
        {
            return _mirrorPosition;
        }
        set
        {
            // SetAndRaise raises Changed only when the value differs, which runs the static
            // handler.
            SetAndRaise(MirrorPositionProperty, ref _mirrorPosition, value);
        }
    }

    public RelativePoint PitchPosition
    {
        get
        {
            return _pitchPosition;
        }
        set
        {
            SetAndRaise(PitchPositionProperty, ref _pitchPosition, value);
        }
    }
}
