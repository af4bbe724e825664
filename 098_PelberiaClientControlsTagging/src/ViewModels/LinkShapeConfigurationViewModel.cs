/*
 * Holds the configuration of a link between two linkable shapes: its endpoints, link type,
 * optional curve point and straight flag. Line style and end arrow are fixed, while the begin
 * arrow follows the link type, so changes to LinkType also announce BeginArrowShape.
 * AddIdsToShapeConfigs and RemoveIdsFromShapeConfigs write or remove endpoint ids in the endpoint
 * shapes' link lists according to the current type. To undo each other, the two must be called
 * with the same type and endpoints.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels;

using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;

using System;

using SkiaSharp;

using ReactiveUI;

public class LinkShapeConfigurationViewModel : BorderedShapeConfigurationViewModel, ILinkShapeConfiguration
{
    private SKPoint? _curvePoint;
    private ILinkableShape? _fromShape;
    private ILinkableShape? _toShape;
    private LinkType _linkType;
    private bool _isStraight;

    public LinkShapeConfigurationViewModel()
    {
        BorderColor     = SKColor.Parse("#2666CF");
        BorderThickness = 3;
        OrderId         = 2;
    }

    /// <summary>
    /// Copies only the curve point and link type on top of the base copy. In the copy, FromShape
    /// and ToShape start as null and IsStraight as false, and no LinkType subscription is set up.
    /// </summary>
    public LinkShapeConfigurationViewModel(LinkShapeConfigurationViewModel other)
        : base(other)
    {
        CurvePoint = other.CurvePoint.Clone();
        LinkType   = other.LinkType;
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the default border color, thickness and order id
    /// apply before the endpoints are set.
    /// </summary>
    public LinkShapeConfigurationViewModel(ILinkableShape? fromShape, ILinkableShape? toShape)
        : this()
    {
        FromShape = fromShape;
        ToShape   = toShape;
        // The begin arrow is derived from LinkType, so its change is raised whenever LinkType
        // changes. This constructor also subscribes to it here.
        this.WhenAnyValue(x => x.LinkType)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(BeginArrowShape)));
    }

    public LinkType LinkType
    {
        get => _linkType;
        set
        {
            // The comparison has to happen before RaiseAndSetIfChanged, because afterwards the
            // field already holds the new value.
            var changed = _linkType != value;
            this.RaiseAndSetIfChanged(ref _linkType, value);
            if (changed)
                this.RaisePropertyChanged(nameof(BeginArrowShape));
        }
    }

    /// <summary>
    /// Only activation links may exist in both directions between the same two shapes.
    /// </summary>
    public bool AllowsMutualLinkOfSameType => LinkType == LinkType.Activation;

    public ILinkableShape? FromShape
    {
        get => _fromShape;
        set => this.RaiseAndSetIfChanged(ref _fromShape, value);
    }

    public ILinkableShape? ToShape
    {
        get => _toShape;
        set => this.RaiseAndSetIfChanged(ref _toShape, value);
    }

    public SKPoint? CurvePoint
    {
        get => _curvePoint;
        set => this.RaiseAndSetIfChanged(ref _curvePoint, value);
    }

    public bool IsStraight
    {
        get => _isStraight;
        set => this.RaiseAndSetIfChanged(ref _isStraight, value);
    }

    public LineElementTypes LineElementType
    {
        // Fixed style: links always draw dotted (the shooting line style), with an end arrow.
        // The setters ignore values so the interface stays writable.
        get => LineElementTypes.ShootingLine;
        set { }
    }

    public LineArrowTypes BeginArrowShape
    {
        // Exclusive links therefore draw an arrow at both ends, while all other types draw one
        // only at the end.
        get => LinkType == LinkType.Exclusive ? LineArrowTypes.Arrow : LineArrowTypes.None;
        set { }
    }

    public LineArrowTypes EndArrowShape
    {
        get => LineArrowTypes.Arrow;
        set { }
    }

    /// <summary>
    /// Adds referencing ids to all shapes after drawing link.
    /// </summary>
    public void AddIdsToShapeConfigs()
    {
        // Activation and deactivation links are one-way: only the source shape records the target
        // id, which is null when ToShape is missing. Any other LinkType value adds nothing.
        switch (LinkType)
        {
            case LinkType.Activation:
            {
                FromShape.ActivationLinkableShapeConfiguration()
                         .AddIdToActivationLinks(ToShape?.Id.ToString());
                break;
            }

            case LinkType.Deactivation:
            {
                FromShape.DeactivationLinkableShapeConfiguration()
                         .AddIdToDeactivationLinks(ToShape?.Id.ToString());
                break;
            }

            case LinkType.Exclusive:
            {
                // Exclusive links are recorded on both shapes. FromShape must not be null here,
                // because its Id is read directly.
                ToShape.ExclusiveLinkableShapeConfiguration()
                       .AddIdToExclusiveLinks(FromShape!.Id.ToString());

                FromShape.ExclusiveLinkableShapeConfiguration()
                         .AddIdToExclusiveLinks(ToShape?.Id.ToString());

                break;
            }
        }
    }

    /// <summary>
    /// Removes referencing ids to all shapes after draging or changing link or shapes.
    /// </summary>
    public void RemoveIdsFromShapeConfigs()
    {
        // Mirrors AddIdsToShapeConfigs case by case, so call it before changing LinkType,
        // FromShape or ToShape. After such a change it would look in the wrong list or on the
        // wrong shape, and the earlier ids would stay.
        switch (LinkType)
        {
            case LinkType.Activation:
            {
                FromShape.ActivationLinkableShapeConfiguration()
                         .RemoveIdFromActivationLinks(ToShape?.Id.ToString());

                break;
            }

            case LinkType.Deactivation:
            {
                FromShape.DeactivationLinkableShapeConfiguration()
                         .RemoveIdFromDeactivationLinks(ToShape?.Id.ToString());

                break;
            }

            case LinkType.Exclusive:
            {
                ToShape.ExclusiveLinkableShapeConfiguration()
                       .RemoveIdFromExclusiveLinks(FromShape!.Id.ToString());

                FromShape.ExclusiveLinkableShapeConfiguration()
                         .RemoveIdFromExclusiveLinks(ToShape?.Id.ToString());

                break;
            }
        }
    }

    /// <summary>
    /// These explicit interface members forward to the base class properties, so reads and writes
    /// through IShapeConfigurationWithBorder or IShapeConfigurationWithBorderThickness go to the
    /// base values.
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
}
