/*
 * Holds a text overlay shape's stored settings as change-notifying properties. Each property is
 * backed by a field and set through RaiseAndSetIfChanged, so a notification fires only when the
 * new value differs. The copy constructor fills the fields directly, without notifications, and
 * takes from the source only what its capability interfaces expose. TimingMode is not a data
 * member, so callers bridge it to the stored booleans: WriteTimingModeToProperties before saving
 * and ReadTimingModeFromProperties after loading, or the mode is not kept.
 */
using System.Runtime.Serialization;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// Base of the text overlay's shape configurations: placement, border and fill, and the timing on
/// the clip. The timing mode is kept in the boolean properties (DisplayForFullClip, AutoPauseEnabled)
/// when saved and read back from them when loaded; DisplayForXSeconds shows the shape from InTime
/// for DurationTime.
/// </summary>
[TextOverlayTypeId(ModelTypeIds.TextOverlayShapeConfiguration)]
public class TextOverlayShapeConfiguration : ReactiveObject, ITextOverlayShapeConfiguration
{
    /// <summary>
    /// Starting display length of a new shape, 5 seconds. A copy also keeps it when its source
    /// carries no timing.
    /// </summary>
    public static readonly TimeSpan DefaultDuration = TimeSpan.FromSeconds(5);

    private int _orderId;
    private bool _isMovedByUser;
    private bool _isResizedByUser;
    private double _elementRotationAngle;
    private SKColor _borderColor;
    private float _borderColorTransparency;
    private ushort _borderThickness;
    private SKColor _fill;
    private float _fillTransparency;
    private FillStyle _fillStyle;
    private TimeSpan _inTime;
    private TimeSpan _durationTime = DefaultDuration;
    private TimeSpan _outTime;
    private int _autoPauseDuration;
    private bool _autoPauseEnabled;
    /// <summary>
    /// Defaults to true, unlike the other booleans; copies take the source's value instead.
    /// </summary>
    private bool _dismissAfterAutoPause = true;
    private bool _displayForFullClip;
    private HorizontalAlignments _elementHorizontalAlignment;
    private VerticalAlignments _elementVerticalAlignment;
    /// <summary>
    /// Starts as Pause while DisplayForFullClip and AutoPauseEnabled start false, so calling
    /// ReadTimingModeFromProperties on a fresh instance yields DisplayForXSeconds; calling
    /// WriteTimingModeToProperties first keeps Pause.
    /// </summary>
    private TimingMode _timingMode = TimingMode.Pause;

    /// <summary>
    /// Fields keep their initializers: a 5 second duration, DismissAfterAutoPause true, Pause mode,
    /// and everything else at its type default.
    /// </summary>
    public TextOverlayShapeConfiguration()
    {
    }

    /// <summary>
    /// Copies what the other configuration has of placement, border, fill and timing.
    /// </summary>
    public TextOverlayShapeConfiguration(IShapeConfiguration other)
    {
        // Each check below is independent, so a source implementing several interfaces contributes
        // to several groups; any group it lacks keeps this class's defaults.
        _orderId = other.OrderId;
        if (other is IRectangleBaseConfiguration rectangle)
        {
            _isMovedByUser = rectangle.IsMovedByUser;
            _isResizedByUser = rectangle.IsResizedByUser;
        }
        if (other is IRotatableRectangleBaseConfiguration rotatable)
            _elementRotationAngle = rotatable.ElementRotationAngle;
        if (other is IShapeConfigurationWithBorder border)
        {
            _borderColor = border.BorderColor;
            _borderColorTransparency = border.BorderColorTransparency;
        }
        if (other is IShapeConfigurationWithBorderThickness thickness)
            _borderThickness = thickness.BorderThickness;
        if (other is IShapeConfigurationWithFill fill)
        {
            _fill = fill.Fill;
            _fillTransparency = fill.FillTransparency;
        }
        if (other is IShapeConfigurationWithFillStyle fillStyle)
            _fillStyle = fillStyle.FillStyle;
        // Besides timing, this block also carries the two alignments, so they are copied only from
        // another text overlay configuration.
        if (other is ITextOverlayShapeConfiguration timing)
        {
            _inTime = timing.InTime;
            _durationTime = timing.DurationTime;
            _outTime = timing.OutTime;
            _autoPauseDuration = timing.AutoPauseDuration;
            _autoPauseEnabled = timing.AutoPauseEnabled;
            _dismissAfterAutoPause = timing.DismissAfterAutoPause;
            _displayForFullClip = timing.DisplayForFullClip;
            _elementHorizontalAlignment = timing.ElementHorizontalAlignment;
            _elementVerticalAlignment = timing.ElementVerticalAlignment;
            // The mode is copied as is rather than recomputed from the two booleans just copied.
            _timingMode = timing.TimingMode;
        }
    }

    /// <summary>
    /// Copied from any IShapeConfiguration, the one value every source provides.
    /// </summary>
    [DataMember]
    public int OrderId { get => _orderId; set => this.RaiseAndSetIfChanged(ref _orderId, value); }

    [DataMember]
    public bool IsMovedByUser { get => _isMovedByUser; set => this.RaiseAndSetIfChanged(ref _isMovedByUser, value); }

    [DataMember]
    public bool IsResizedByUser { get => _isResizedByUser; set => this.RaiseAndSetIfChanged(ref _isResizedByUser, value); }

    [DataMember]
    public double ElementRotationAngle { get => _elementRotationAngle; set => this.RaiseAndSetIfChanged(ref _elementRotationAngle, value); }

    [DataMember]
    public SKColor BorderColor { get => _borderColor; set => this.RaiseAndSetIfChanged(ref _borderColor, value); }

    [DataMember]
    public float BorderColorTransparency { get => _borderColorTransparency; set => this.RaiseAndSetIfChanged(ref _borderColorTransparency, value); }

    [DataMember]
    public ushort BorderThickness { get => _borderThickness; set => this.RaiseAndSetIfChanged(ref _borderThickness, value); }

    [DataMember]
    public SKColor Fill { get => _fill; set => this.RaiseAndSetIfChanged(ref _fill, value); }

    [DataMember]
    public float FillTransparency { get => _fillTransparency; set => this.RaiseAndSetIfChanged(ref _fillTransparency, value); }

    [DataMember]
    public FillStyle FillStyle { get => _fillStyle; set => this.RaiseAndSetIfChanged(ref _fillStyle, value); }

    [DataMember]
    public TimeSpan InTime { get => _inTime; set => this.RaiseAndSetIfChanged(ref _inTime, value); }

    /// <summary>
    /// With InTime 10 s and DurationTime 5 s, ShouldBeVisibleAt is true from 10 s up to just under
    /// 15 s and false at 15 s; OutTime plays no part in that check.
    /// </summary>
    [DataMember]
    public TimeSpan DurationTime { get => _durationTime; set => this.RaiseAndSetIfChanged(ref _durationTime, value); }

    [DataMember]
    public TimeSpan OutTime { get => _outTime; set => this.RaiseAndSetIfChanged(ref _outTime, value); }

    [DataMember]
    public int AutoPauseDuration { get => _autoPauseDuration; set => this.RaiseAndSetIfChanged(ref _autoPauseDuration, value); }

    [DataMember]
    public bool AutoPauseEnabled { get => _autoPauseEnabled; set => this.RaiseAndSetIfChanged(ref _autoPauseEnabled, value); }

    [DataMember]
    public bool DismissAfterAutoPause { get => _dismissAfterAutoPause; set => this.RaiseAndSetIfChanged(ref _dismissAfterAutoPause, value); }

    [DataMember]
    public bool DisplayForFullClip { get => _displayForFullClip; set => this.RaiseAndSetIfChanged(ref _displayForFullClip, value); }

    [DataMember]
    public HorizontalAlignments ElementHorizontalAlignment { get => _elementHorizontalAlignment; set => this.RaiseAndSetIfChanged(ref _elementHorizontalAlignment, value); }

    [DataMember]
    public VerticalAlignments ElementVerticalAlignment { get => _elementVerticalAlignment; set => this.RaiseAndSetIfChanged(ref _elementVerticalAlignment, value); }

    /// <summary>
    /// Excluded from serialization; only the two booleans set by WriteTimingModeToProperties
    /// persist it. Being virtual, a derived configuration can replace it.
    /// </summary>
    [IgnoreDataMember]
    public virtual TimingMode TimingMode { get => _timingMode; set => this.RaiseAndSetIfChanged(ref _timingMode, value); }

    /// <summary>
    /// True from InTime up to (not including) InTime + DurationTime.
    /// </summary>
    public bool ShouldBeVisibleAt(TimeSpan time) => time >= InTime && time < InTime + DurationTime;

    /// <summary>
    /// DisplayForFullClip takes precedence: with both booleans true the mode is DisplayForFullClip,
    /// and with both false it is DisplayForXSeconds.
    /// </summary>
    public void ReadTimingModeFromProperties() =>
        TimingMode = DisplayForFullClip ? TimingMode.DisplayForFullClip
            : AutoPauseEnabled ? TimingMode.Pause
            : TimingMode.DisplayForXSeconds;

    public void WriteTimingModeToProperties()
    {
        // Each boolean is true for one mode only; DisplayForXSeconds sets both false, which
        // ReadTimingModeFromProperties maps back to DisplayForXSeconds, so Pause,
        // DisplayForFullClip and DisplayForXSeconds each round-trip.
        DisplayForFullClip = TimingMode == TimingMode.DisplayForFullClip;
        AutoPauseEnabled = TimingMode == TimingMode.Pause;
    }
}
