/*
 * Draws one pitch result on a 300-by-300 diamond. A background shape is chosen by BackgroundType,
 * runner markers and base-to-base lines go on overlayBases, and a spray line goes on
 * overlayPoints. Any change to PitchEvent, BaseRunning or PitchDisplayType runs
 * InvalidateOverlays. It picks a path by display mode: it fills the five-slot
 * PitchResultBasesState flag array or EndPoints and then redraws from them, or it draws runners
 * directly through UpdatePlayersOnBase. Both runner paths start by clearing overlayBases, so the
 * last one called wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.VisualTree;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.Controls;

public partial class PitchResultControlEx : UserControl
{
    /// <summary>
    /// Named parts of the XAML layout, looked up by name in InitializeComponent; each stays null if
    /// the name scope lacks it.
    /// </summary>
    internal global::Avalonia.Controls.Canvas background;
    internal global::Avalonia.Controls.Shapes.Path fieldBackground;
    internal global::Avalonia.Controls.Shapes.Path fieldBackgroundSimple;
    internal global::Avalonia.Controls.Canvas overlayBases;
    internal global::Avalonia.Controls.Canvas overlayPoints;

    /// <summary>
    /// Passing false skips loading the XAML but still looks up the named parts in any existing name
    /// scope.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        background = nameScope?.Find<global::Avalonia.Controls.Canvas>("background");
        fieldBackground = nameScope?.Find<global::Avalonia.Controls.Shapes.Path>("fieldBackground");
        fieldBackgroundSimple = nameScope?.Find<global::Avalonia.Controls.Shapes.Path>("fieldBackgroundSimple");
        overlayBases = nameScope?.Find<global::Avalonia.Controls.Canvas>("overlayBases");
        overlayPoints = nameScope?.Find<global::Avalonia.Controls.Canvas>("overlayPoints");
    }

    /// <summary>
    /// Changing this property redraws the overlays, because the static constructor hooks its
    /// Changed event to InvalidateOverlays.
    /// </summary>
    public static readonly StyledProperty<PitchDisplayType> PitchDisplayTypeProperty =
        AvaloniaProperty.Register<PitchResultControlEx, PitchDisplayType>(nameof(PitchDisplayType), PitchDisplayType.RunsAndEndPlayersOnBase);
    public static readonly StyledProperty<IReadOnlyPitchEvent> PitchEventProperty =
       AvaloniaProperty.Register<PitchResultControlEx, IReadOnlyPitchEvent>(nameof(PitchEvent));
    public static readonly StyledProperty<BaseRunning> BaseRunningProperty =
      AvaloniaProperty.Register<PitchResultControlEx, BaseRunning>(nameof(BaseRunning));
    public static readonly StyledProperty<IBrush> SprayLineColorProperty =
      AvaloniaProperty.Register<PitchResultControlEx, IBrush>(nameof(SprayLineColor), Brushes.Black);

    /// <summary>
    /// Its int value is used as an index into _backgrounds, so the enum order must match the array
    /// order built in the constructor.
    /// </summary>
    public static readonly StyledProperty<PitchResultBackgroundType> BackgroundTypeProperty =
     AvaloniaProperty.Register<PitchResultControlEx, PitchResultBackgroundType>(nameof(BackgroundType), PitchResultBackgroundType.Default);

    /// <summary>
    /// Compared against the Y value of hit positions in CalculateStartEndPoints; points with a
    /// larger Y are pulled in by a factor of 0.85.
    /// </summary>
    protected const double MLBEndGrassLine = 31.12;

    /// <summary>
    /// Class handlers run for every instance. Pitch event, base running and display type all lead
    /// to a full InvalidateOverlays; border thickness only restyles the background strokes.
    /// </summary>
    static PitchResultControlEx()
    {
        BackgroundTypeProperty.Changed.AddClassHandler<PitchResultControlEx>((x, e) => x.OnBackgroundTypeChanged());
        BorderThicknessProperty.Changed.AddClassHandler<PitchResultControlEx>((x, e) => x.OnBorderThicknessChanged());
        PitchEventProperty.Changed.AddClassHandler<PitchResultControlEx>((x, e) => x.InvalidateOverlays());
        BaseRunningProperty.Changed.AddClassHandler<PitchResultControlEx>((x, e) => x.InvalidateOverlays());
        PitchDisplayTypeProperty.Changed.AddClassHandler<PitchResultControlEx>((x, e) => x.InvalidateOverlays());
        AffectsRender<PitchResultControlEx>(BackgroundTypeProperty, PitchEventProperty);
    }

    /// <summary>
    /// Visible background is chosen by position in this array, not by name.
    /// </summary>
    private Shape[] _backgrounds;
    /// <summary>
    /// Base centres in the 300x300 canvas as a closed loop: index 0 and index 4 are the same point,
    /// so a run from third (3) to index 4 ends where it started at 0.
    /// </summary>
    private Point[] _basesPoints;

    public PitchResultControlEx()
    {
        // Must run before the arrays below, since _backgrounds captures the shapes it looks up.
        InitializeComponent();
        _backgrounds = new Shape[]
        {
           fieldBackground,
            fieldBackgroundSimple,
        };
        _basesPoints = new Point[]
           {
                    new Point(150, 260),
                    new Point(189, 222),
                    new Point(150, 184),
                    new Point(111, 222),
                    new Point(150, 260),
           };

        // Applies the default background; PitchResultBasesState is still null here, so the next
        // call only clears overlayBases.
        OnBackgroundTypeChanged();
        OnPitchResultBasesStateChanged();
    }

    private void InvalidateOverlays()
    {
        // An unknown display type throws, so any new enum member needs a case here.
        switch (PitchDisplayType)
        {
            case PitchDisplayType.RunsAndEndPlayersOnBase:
                // With no pitch this clears the previous pitch's spray line and runners.
                CalculateEndPoints(Pitch);
                CalculateBaseState();
                OnEndPointsChanged();
                OnPitchResultBasesStateChanged();
                break;
            case PitchDisplayType.EndPlayersOnBase:
                // With no pitch, the runner markers from the previous event are left on screen.
                if (Pitch != null)
                {
                    UpdatePlayersOnBase(Pitch.EndRunnersOnBase);
                }
                break;
            case PitchDisplayType.StartPlayersOnBase:
                if (Pitch != null)
                    UpdatePlayersOnBase(Pitch.StartRunnersOnBase);
                break;
            case PitchDisplayType.BaseRunning:
                if (BaseRunning != null)
                {
                    // A fresh five-slot array per redraw, so flags from an earlier BaseRunning do
                    // not carry over.
                    PitchResultBasesState = new PitchResultBaseState[5];
                    UpdateBasesState(BaseRunning);
                    OnPitchResultBasesStateChanged();

                    // A spray line is added only for a runner leaving base 0 whose event is a
                    // Pitch; other runs show base markers only.
                    if (BaseRunning.FromBase == 0 && BaseRunning.PitchEvent is Pitch pe) // Base running from home plate indicate
                    {
                        CalculateEndPoints(pe);
                        OnEndPointsChanged();
                    }
                }
                break;
            case PitchDisplayType.StartPlayersOnBaseAndEndPoints:
                // Pitch and PitchEvent are the same object when it is a pitch, so this shows start
                // runners for any kind of event.
                if ((Pitch ?? PitchEvent) is { } pitchEvent)
                {
                    UpdatePlayersOnBase(pitchEvent.StartRunnersOnBase);
                }
                else
                {
                    UpdatePlayersOnBase(null);
                }
                // An event that is not a pitch, or none, clears the previous pitch's spray line.
                CalculateEndPoints(Pitch);
                OnEndPointsChanged();
                break;
            case PitchDisplayType.AtBatStartPlayersOnBaseAndEndPoints:
                if (Pitch != null)
                {
                    // Runners come from the first event of the at-bat, but the spray line comes
                    // from its last pitch, so the whole at-bat shows on one diamond.
                    var ab = (AtBat)Pitch.AtBat;
                    if (ab.FirstPitchEvent != null)
                        UpdatePlayersOnBase(ab.FirstPitchEvent.StartRunnersOnBase);

                    if (ab.LastPitch != null)
                    {
                        CalculateEndPoints(ab.LastPitch); 
                    }


                }
                else if (PitchEvent != null)
                {
                    UpdatePlayersOnBase(PitchEvent.StartRunnersOnBase);
                    CalculateEndPoints(null);
                }
                else
                {
                    UpdatePlayersOnBase(null);
                    CalculateEndPoints(null);
                }
                OnEndPointsChanged();
                break;
            case PitchDisplayType.PickOff:
                if (PickOffEvent != null)
                {
                    // Flags are set directly here, without UpdateBasesState, so no base-to-base
                    // lines are drawn for a pick-off.
                    PitchResultBasesState = new PitchResultBaseState[5];
                    // For a pick-off error, every base where a runner ended is marked. The picked base
                    // also gets RunFailed.
                    if (PickOffEvent != null && PickOffEvent.PickOffType == PickOffEventType.PickOffError)
                    {
                        // Bases values index the five-slot array, so they must stay within 0..4.
                        foreach (var bi in PickOffEvent.EndRunnersOnBase.Bases)
                        {
                            PitchResultBasesState[bi] = PitchResultBaseState.RunTo;
                        }
                        // OR keeps RunTo if a runner also ended on the picked base; the red marker
                        // is then drawn over the blue one.
                        PitchResultBasesState[PickOffEvent.BaseIndex] |= PitchResultBaseState.RunFailed;
                    }
                    else
                    {
                        // For other pick-off types only the picked base is marked, in red when the
                        // runner was picked off.
                        var stateIndex = PitchResultBaseState.RunTo;
                        if (PickOffEvent != null && PickOffEvent.PickOffType == PickOffEventType.PickOff)
                        {
                            stateIndex |= PitchResultBaseState.RunFailed;
                        }
                        PitchResultBasesState[PickOffEvent.BaseIndex] = stateIndex;
                    }
                    OnPitchResultBasesStateChanged();
                }
                break;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    private void CalculateBaseState()
    {
        // A null state makes OnPitchResultBasesStateChanged draw nothing after it clears the
        // canvas.
        if (Pitch?.BaseRunnings == null)
        {
            PitchResultBasesState = null;
        }
        else
        {
            PitchResultBasesState = new PitchResultBaseState[5];
            // Flags are OR-ed together, so several runners sharing a base add to the same slot.
            foreach (BaseRunning br in Pitch.BaseRunnings)
            {
                UpdateBasesState(br);
            }
        }
    }

    private void UpdateBasesState(BaseRunning baseRunning)
    {
        PitchResultBasesState[baseRunning.FromBase] |= PitchResultBaseState.RunFrom;
        if (baseRunning.IsOut)
        {
            // Assigning, not OR-ing, makes an out runner's start base show only the red out
            // marker, with no line leaving it.
            PitchResultBasesState[baseRunning.FromBase] = PitchResultBaseState.RunTo | PitchResultBaseState.RunFailed;
        }
        else
        {
            var toBase = baseRunning.ToBase == 0 ? 4 : baseRunning.ToBase;
            for (int i = baseRunning.FromBase; i < toBase; i++)
            {
                PitchResultBasesState[i] |= PitchResultBaseState.RunFrom;
            }
            PitchResultBasesState[toBase] |= PitchResultBaseState.RunTo;
        }
    }

    /// <summary>
    /// Fills EndPoints with exactly one point for a hit, or leaves it empty. OnEndPointsChanged
    /// uses only whether it is empty and takes the line's coordinates elsewhere.
    /// </summary>
    protected virtual void CalculateEndPoints(IReadOnlyPitch pitch)
    {
        if (pitch == null || !PitchResultMapper.IsHit(pitch.Result))
        {
            EndPoints = Enumerable.Empty<Point>();
            return;
        }
        var groundFallP = default(Point);
        var fieldP = default(Point);

        if (PitchResultMapper.IsHit(pitch.Result))
        {
            groundFallP = new Point(pitch.AtBat.HitFallPositionX, pitch.AtBat.HitFallPositionY);
            fieldP = new Point(pitch.AtBat.FieldPositionX, pitch.AtBat.FieldPositionY);
        }

        // For a foul fly, the field position is always used, even when it is zero.
        if (pitch.AtBat.HitTrajectory == HitTrajectory.FoulFly)
        {
            EndPoints = [fieldP];
            return;
        }

        // A fall point of (0,0) counts as unset; the field position replaces it only when the
        // field position is non-zero.
        EndPoints = groundFallP == default && fieldP != default ? [fieldP] : [groundFallP];
    }

    private void OnBorderThicknessChanged()
    {
        if (background == null) return;
        // Only the Left side of the thickness is used, as a single stroke width for every shape
        // under the background canvas.
        foreach (var shape in background.GetVisualDescendants().OfType<Shape>())
        {
            shape.StrokeThickness = BorderThickness.Left;
        }
    }

    private void OnEndPointsChanged()
    {
        if (overlayPoints == null) return;
        overlayPoints.Children.Clear();
        // EndPoints acts only as a gate here; the line's coordinates are recalculated from the
        // event below.
        if (EndPoints == null || !EndPoints.Any()) return;

        var path = new Path
        {
            Stroke = SprayLineColor,
            StrokeThickness = BorderThickness.Left,
            Width = 300,
            Height = 300,
        };
        var figure = new PathGeometry();
        path.Data = figure;

        var sourceCorners = HMGridFactory.SpraySystem;
        var viewRect = new Rect(0, 0, 300, 300);

        // In BaseRunning mode the line comes from the runner's pitch event, because Pitch may be
        // unrelated to that run.
        object source = PitchDisplayType == PitchDisplayType.BaseRunning ? BaseRunning?.PitchEvent : Pitch;
        IMultiGameAtBatEvent pitch = source as IMultiGameAtBatEvent ??
            (source is Pitch p ? new MultiGameAtBatEventBaseWrapper(p) : null);
        if (pitch == null) return;

        // Both points are in the spray coordinate system; they are converted to the 300x300 view
        // before drawing.
        CalculateStartEndPoints(pitch, out Point start, out Point end);
        var p1 = HMGridUtils.ConvertPointFromRectToOther(start, sourceCorners, viewRect, false);
        var p2 = HMGridUtils.ConvertPointFromRectToOther(end, sourceCorners, viewRect, false);

        // The figure starts at the converted end point and runs back to the start point. Because
        // IsClosed is false, it is a single segment.
        var lineFigure = new PathFigure
        {
            StartPoint = p2,
            IsClosed = false
        };
        lineFigure.Segments.Add(new LineSegment { Point = p1 });
        figure.Figures.Add(lineFigure);

        overlayPoints.Children.Add(path);
    }
    protected virtual void CalculateStartEndPoints(
        IMultiGameAtBatEvent atBatEventSource,
        out Point startPoint,
        out Point endPoint)
    {
        // Start and end may both be (0,0). A default start counts as unset and leaves the end to
        // be adjusted instead.
        var ab = AtBatEventEx.Create(atBatEventSource);
        startPoint = ab.HitFallPositionStart;
        endPoint = ab.HitFallPosition;

        if (!ab.IsOldFieldPositionFormat)
        {
            if (startPoint == default)
            {
                // Example: with no start, an end of (10, 40) has Y over 31.12, so it becomes (8.5,
                // 34). An end with Y 31.12 or less is kept.
                if (endPoint.Y > MLBEndGrassLine)
                {
                    double mult = 0.85;
                    endPoint = new Point(ab.HitFallPosition.X * mult, ab.HitFallPosition.Y * mult);
                }
            }
            else if (startPoint.Y > MLBEndGrassLine)
            {

                double mult = 0.85;
                startPoint = new Point(ab.HitFallPositionStart.X * mult, ab.HitFallPositionStart.Y * mult);
            }
        }       
    }
    private void OnBackgroundTypeChanged()
    {
        if (_backgrounds == null) return;
        int index = 0;
        int backgroundIndex = (int)BackgroundType;
        foreach (var bkg in _backgrounds)
        {
            // Exactly one background is visible when the index is in range; an out-of-range value
            // hides them all.
            bkg.IsVisible = index == backgroundIndex;
            index++;
        }
    }

    private void UpdatePlayersOnBase(IReadOnlyRunnersOnBases playersOnBase, bool includeBatter = false)
    {
        // Clears markers from OnPitchResultBasesStateChanged too, since both methods share this
        // canvas.
        if (overlayBases.Children.Count > 0)
        {
            overlayBases.Children.Clear();
        }
        if (playersOnBase == null) return;

        // Example: a border of 2 gives a 26-unit circle, centred by moving it 13 units left and up
        // from the base point.
        var sizeScore = 24 + BorderThickness.Left;

        foreach (var i in playersOnBase.Bases)
        {
            // Base 0 is skipped by default, so a batter at home gets no marker unless
            // includeBatter is set.
            if (i > 0 || includeBatter)
            {
                var ellipse = new Ellipse
                {
                    Fill = new SolidColorBrush(Color.FromArgb(255, 0, 153, 255), 1),
                    Stroke = new SolidColorBrush(Color.FromArgb(255, 105, 105, 105), 1),
                    StrokeThickness = 2,
                    Width = sizeScore,
                    Height = sizeScore,
                    ZIndex = 2,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                };

                Canvas.SetLeft(ellipse, _basesPoints[i].X - sizeScore / 2);
                Canvas.SetTop(ellipse, _basesPoints[i].Y - sizeScore / 2);

                overlayBases.Children.Add(ellipse);
            }
        }
    }

    private void OnPitchResultBasesStateChanged()
    {
        if (overlayBases == null) return;
        if (overlayBases.Children.Count > 0)
        {
            overlayBases.Children.Clear();
        }
        if (PitchResultBasesState == null) return;

        int index = 0;
        var sizeScore = 24 + BorderThickness.Left;
        PathGeometry geometry = null;
        // The loop index doubles as the base slot, so it must stay aligned with _basesPoints,
        // which has five entries like the state array.
        foreach (var br in PitchResultBasesState)
        {
            if (br.HasFlag(PitchResultBaseState.RunTo))
            {
                var ellipse = new Ellipse
                {
                    Fill = new SolidColorBrush(Color.FromArgb(255, 0, 153, 255), 1),
                    Stroke = new SolidColorBrush(Color.FromArgb(255, 105, 105, 105), 1),
                    StrokeThickness = 2,
                    Width = sizeScore,
                    Height = sizeScore,
                    ZIndex = 2,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                };

                Canvas.SetLeft(ellipse, _basesPoints[index].X - sizeScore / 2);
                Canvas.SetTop(ellipse, _basesPoints[index].Y - sizeScore / 2);

                overlayBases.Children.Add(ellipse);
            }

            if (br.HasFlag(PitchResultBaseState.RunFrom))
            {
                // Slot 4 has no next base, so RunFrom there draws nothing.
                if (index + 1 < _basesPoints.Length)
                {
                    var startPosition = _basesPoints[index];
                    var endPosition = _basesPoints[(index + 1)];

                    // All runner lines share one geometry, created lazily, so no path is added
                    // when nobody advanced.
                    geometry ??= new PathGeometry();

                    var figure1 = new PathFigure
                    {
                        StartPoint = startPosition,
                        IsFilled = false,
                        IsClosed = false,
                    };

                    figure1.Segments.Add(new LineSegment { Point = endPosition });
                    geometry.Figures.Add(figure1);
                }
            }
            if (br.HasFlag(PitchResultBaseState.RunFailed))
            {
                // The same bound applies to red markers, so a RunFailed flag on slot 4 draws
                // nothing.
                if (index + 1 < _basesPoints.Length)
                {
                    sizeScore = 24 + BorderThickness.Left;
                    var ellipse = new Ellipse
                    {
                        Fill = new SolidColorBrush(Color.FromArgb(255, 255, 72, 50), 1),
                        Stroke = new SolidColorBrush(Color.FromArgb(255, 105, 105, 105), 1),
                        StrokeThickness = 2,
                        Width = sizeScore,
                        Height = sizeScore,
                        ZIndex = 2,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                    };

                    Canvas.SetLeft(ellipse, _basesPoints[index].X - sizeScore / 2);
                    Canvas.SetTop(ellipse, _basesPoints[index].Y - sizeScore / 2);
                    overlayBases.Children.Add(ellipse);
                }
            }
            index++;
        }
        if (geometry != null)
        {
            var path = new Path
            {
                Stroke = new SolidColorBrush(Color.FromArgb(255, 0, 153, 255), 1),
                StrokeThickness = BorderThickness.Left + 1,
                Width = 300,
                Height = 300,
                Data = geometry,
                ZIndex = -1,
            };
            // Inserted first with ZIndex -1 so the lines sit under the base markers.
            overlayBases.Children.Insert(0, path);
        }
    }
    #region Public Properties
    public PitchDisplayType PitchDisplayType
    {
        get => GetValue(PitchDisplayTypeProperty);
        set => SetValue(PitchDisplayTypeProperty, value);
    }


    /// <summary>
    /// Null when PitchEvent is not a pitch; the display modes test this to decide whether a spray
    /// line applies.
    /// </summary>
    public IReadOnlyPitch Pitch => PitchEvent as IReadOnlyPitch;

    /// <summary>
    /// Null unless the current event is a pick-off, which PickOff mode relies on.
    /// </summary>
    public IPickOffEvent PickOffEvent => PitchEvent as IPickOffEvent;

    public IReadOnlyPitchEvent PitchEvent
    {
        get => GetValue(PitchEventProperty);
        set => SetValue(PitchEventProperty, value);
    }

    public BaseRunning BaseRunning
    {
        get => GetValue(BaseRunningProperty);
        set => SetValue(BaseRunningProperty, value);
    }

    public IBrush SprayLineColor
    {
        get => GetValue(SprayLineColorProperty);
        set => SetValue(SprayLineColorProperty, value);
    }

    public PitchResultBackgroundType BackgroundType { get => GetValue(BackgroundTypeProperty); set => SetValue(BackgroundTypeProperty, value); }
    /// <summary>
    /// Plain properties with no change handler: setting them from outside does not redraw until
    /// InvalidateOverlays runs again.
    /// </summary>
    public PitchResultBaseState[] PitchResultBasesState { get; set; }
    public IEnumerable<Point> EndPoints { get; set; }
    #endregion Public Properties



}
