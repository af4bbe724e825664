/*
 * Extends the border configuration with fill colour, fill style, element rotation and user
 * move/resize flags, each raising ReactiveUI change notifications. FillTransparency is not stored:
 * it is read from and written back into the alpha byte of Fill, and a subscription keeps its
 * notification in step with Fill.
 */
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.Skia.ViewModels.Helpers;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.ViewModels;

[TextOverlayTypeId(ModelTypeIds.BorderedShapeConfiguration)]
public class BorderedShapeConfigurationViewModel : ShapeConfigurationViewModel, IRotatableRectangleBaseConfiguration
{
    /// <summary>
    /// Protected so derived view models, which may override the virtual Fill and
    /// ElementRotationAngle, can reach the backing values.
    /// </summary>
    protected SKColor _fill;
    protected double _elementRotationAngle;
    private bool _isMovedByUser;
    private bool _isResizedByUser;
    private FillStyle _fillStyle;

    /// <summary>
    /// WhenAnyValue also emits the current Fill when subscribed, so one FillTransparency
    /// notification fires during construction.
    /// </summary>
    public BorderedShapeConfigurationViewModel()
    {
        // Notify FillTransparency when Fill changes
        this.WhenAnyValue(vm => vm.Fill)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(FillTransparency)));
    }

    /// <inheritdoc />
    public BorderedShapeConfigurationViewModel(IRectangleBaseConfiguration other) : base(other)
    {
        // Only fill and fill style are taken from the source, and a source lacking either
        // interface yields the default value; rotation and the two user flags keep their defaults.
        _fill = (other as IShapeConfigurationWithFill)?.Fill ?? default;
        _fillStyle = (other is IShapeConfigurationWithFillStyle fillStyleConfig)
            ? fillStyleConfig.FillStyle
            : default;

        // Notify FillTransparency when Fill changes
        this.WhenAnyValue(vm => vm.Fill)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(FillTransparency)));
    }

    /// <inheritdoc />
    [DataMember]
    public virtual SKColor Fill
    {
        get => _fill;
        set => this.RaiseAndSetIfChanged(ref _fill, value);
    }

    [DataMember]
    public float FillTransparency
    {
        get => TransparencyConverter.FromAlpha(Fill.Alpha);
        set
        {
            var newAlpha = TransparencyConverter.ToAlpha(value);
            // Skips rebuilding Fill when the alpha is unchanged; otherwise red, green and blue are
            // carried over and only alpha is replaced.
            if (newAlpha != this.Fill.Alpha)
            {
                var newColor = new SKColor(
                    this.Fill.Red,
                    this.Fill.Green,
                    this.Fill.Blue,
                    newAlpha
                );
                this.Fill = newColor;
            }
        }
    }

    /// <inheritdoc />
    [DataMember]
    public virtual double ElementRotationAngle
    {
        get => _elementRotationAngle;
        set => this.RaiseAndSetIfChanged(ref _elementRotationAngle, value);
    }

    [DataMember]
    public bool IsMovedByUser
    {
        get => _isMovedByUser;
        set => this.RaiseAndSetIfChanged(ref _isMovedByUser, value);
    }

    [DataMember]
    public bool IsResizedByUser
    {
        get => _isResizedByUser;
        set => this.RaiseAndSetIfChanged(ref _isResizedByUser, value);
    }

    [DataMember]
    public FillStyle FillStyle
    {
        get => _fillStyle;
        set => this.RaiseAndSetIfChanged(ref _fillStyle, value);
    }
}
