/*
 * Holds the settings for a line: its element kind, arrow heads at each end, an optional curve
 * point and whether it is straight. Instances built from another configuration copy those values
 * and then watch LineElementType, rewriting older combined kinds into a normal line with explicit
 * arrows. Border members are explicit interface members backed by the base class.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.ViewModels;

[TextOverlayTypeIdAttribute("LineShapeConfiguration")]
public class LineShapeConfiguration : TextOverlayShapeConfiguration, ITextOverlayLineShapeConfiguration
{
    #region Fields

    /// <summary>
    /// May briefly hold an older combined kind until the watcher in the copy constructor rewrites
    /// it.
    /// </summary>
    private LineElementTypes _lineElementType;
    private LineArrowTypes _beginArrowShape;
    private LineArrowTypes _endArrowShape;
    private SKPoint? _curvePoint;
    private bool _isStraight;

    #endregion

    #region Constructors

    /// <summary>
    /// Goes through the property, so a change notification is raised only if the value differs; a
    /// bool field already starts false.
    /// </summary>
    public LineShapeConfiguration()
    {
        IsStraight = false;
    }

    /// <summary>
    /// The fields are assigned directly, so no notifications are raised while copying.
    /// </summary>
    public LineShapeConfiguration(ITextOverlayLineShapeConfiguration other) : base(other)
    {
        _lineElementType = other.LineElementType;
        _beginArrowShape = other.BeginArrowShape;
        _endArrowShape = other.EndArrowShape;
        _curvePoint = other.CurvePoint;
        _isStraight = other.IsStraight;

        // WhenAnyValue emits the current value when subscribed, so an older kind copied from the
        // source is converted at once, and any later assignment is converted too. Only instances
        // built by this constructor subscribe; ones made with the parameterless constructor keep
        // whatever kind is assigned.
        this.WhenAnyValue(x => x.LineElementType)
            .Subscribe(_ => UpdateObsoleteProperties());
    }

    #endregion

    #region ITextOverlayLineShapeConfiguration Members

    [DataMember]
    public LineElementTypes LineElementType
    {
        get => _lineElementType;
        set => this.RaiseAndSetIfChanged(ref _lineElementType, value);
    }

    [DataMember]
    public LineArrowTypes BeginArrowShape
    {
        get => _beginArrowShape;
        set => this.RaiseAndSetIfChanged(ref _beginArrowShape, value);
    }

    [DataMember]
    public LineArrowTypes EndArrowShape
    {
        get => _endArrowShape;
        set => this.RaiseAndSetIfChanged(ref _endArrowShape, value);
    }

    /// <summary>
    /// Null means the line has no curve point.
    /// </summary>
    [DataMember]
    public SKPoint? CurvePoint
    {
        get => _curvePoint;
        set => this.RaiseAndSetIfChanged(ref _curvePoint, value);
    }

    /// <summary>
    /// The parameterless constructor sets it to false; the copy constructor takes the source's
    /// value.
    /// </summary>
    [DataMember]
    public bool IsStraight
    {
        get => _isStraight;
        set => this.RaiseAndSetIfChanged(ref _isStraight, value);
    }

    #endregion

    #region Public and private methods

    #region Private methods

    /// <summary>
    /// Converts older combined line kinds into NormalLine plus explicit arrow settings. Example:
    /// DoubleArrowLine becomes NormalLine with an Arrow at both ends. Setting LineElementType first
    /// re-enters this method with NormalLine, which matches no case, so no loop occurs.
    /// </summary>
    private void UpdateObsoleteProperties()
    {
        switch (LineElementType)
        {
            // MovementLine and ScreenLine both become a normal line with an arrow at the end only.
            // The begin arrow is left as it was, so a line copied with a begin arrow keeps it.
            case LineElementTypes.MovementLine:
            case LineElementTypes.ScreenLine:
                LineElementType = LineElementTypes.NormalLine;
                EndArrowShape = LineArrowTypes.Arrow;
                break;
            case LineElementTypes.DoubleArrowLine:
                LineElementType = LineElementTypes.NormalLine;
                BeginArrowShape = LineArrowTypes.Arrow;
                EndArrowShape = LineArrowTypes.Arrow;
                break;
            // ArrowLine converts the same way. For example, ArrowLine with no begin arrow ends up
            // as NormalLine, begin None and end Arrow. Kinds not listed, NormalLine included, pass
            // through unchanged.
            case LineElementTypes.ArrowLine:
                LineElementType = LineElementTypes.NormalLine;
                EndArrowShape = LineArrowTypes.Arrow;
                break;
        }
    }

    #endregion

    #region ITextOverlayLineShapeConfiguration Members

    /// <summary>
    /// The border members only forward to the base, so interface and base reads return the same
    /// value.
    /// </summary>
    SKColor IShapeConfigurationWithBorder.BorderColor
    {
        get => base.BorderColor;
        set => base.BorderColor = value;
    }

    float IShapeConfigurationWithBorder.BorderColorTransparency
    {
        get => base.BorderColorTransparency;
        set => base.BorderColorTransparency = value;
    }

    ushort IShapeConfigurationWithBorderThickness.BorderThickness
    {
        get => base.BorderThickness;
        set => base.BorderThickness = value;
    }

    #endregion

    #endregion
}
