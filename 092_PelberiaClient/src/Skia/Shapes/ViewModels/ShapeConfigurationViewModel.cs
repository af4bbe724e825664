/*
 * Base shape-configuration view model holding border colour, border thickness and an order id,
 * with ReactiveUI change notification on each. The copy constructor reads optional capability
 * interfaces from the source. BorderColorTransparency is a derived view over the alpha byte of
 * BorderColor, kept notified by a subscription.
 */
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.Skia.ViewModels.Helpers;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.ViewModels;

[TextOverlayTypeId(ModelTypeIds.ShapeConfiguration)]
public class ShapeConfigurationViewModel : ReactiveObject, IShapeConfiguration
{
    private SKColor _borderColor;
    private ushort _borderThickness;
    private int _orderId;

    /// <summary>
    /// The subscription fires once immediately with the current colour, so an initial
    /// BorderColorTransparency notification is raised here.
    /// </summary>
    public ShapeConfigurationViewModel()
    {
        // Notify BorderColorTransparency when BorderColor changes
        this.WhenAnyValue(vm => vm.BorderColor)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(BorderColorTransparency)));
    }

    /// <inheritdoc />
    public ShapeConfigurationViewModel(IShapeConfiguration other)
    {
        // Border colour and thickness are copied only when the source implements the matching
        // interface, otherwise they become the default colour and zero thickness; OrderId is
        // always copied.
        _borderColor = (other as IShapeConfigurationWithBorder)?.BorderColor ?? default;
        _borderThickness = (other is IShapeConfigurationWithBorderThickness borderThicknessConfig)
            ? borderThicknessConfig.BorderThickness
            : (ushort)0;
        _orderId = other.OrderId;

        // Notify BorderColorTransparency when BorderColor changes
        this.WhenAnyValue(vm => vm.BorderColor)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(BorderColorTransparency)));
    }

    /// <inheritdoc />
    [DataMember]
    public SKColor BorderColor
    {
        get => _borderColor;
        set => this.RaiseAndSetIfChanged(ref _borderColor, value);
    }

    [DataMember]
    public float BorderColorTransparency
    {
        get => TransparencyConverter.FromAlpha(_borderColor.Alpha);
        set
        {
            // Unlike the fill version, there is no early alpha check; a rebuilt colour identical
            // to the current one is still ignored by RaiseAndSetIfChanged in BorderColor.
            var newAlpha = TransparencyConverter.ToAlpha(value);
            var newColor = new SKColor(
                this.BorderColor.Red,
                this.BorderColor.Green,
                this.BorderColor.Blue,
                newAlpha
            );
            this.BorderColor = newColor;
        }
    }

    /// <inheritdoc />
    [DataMember]
    public ushort BorderThickness
    {
        get => _borderThickness;
        set => this.RaiseAndSetIfChanged(ref _borderThickness, value);
    }

    [DataMember]
    public int OrderId
    {
        get => _orderId;
        set => this.RaiseAndSetIfChanged(ref _orderId, value);
    }
}
