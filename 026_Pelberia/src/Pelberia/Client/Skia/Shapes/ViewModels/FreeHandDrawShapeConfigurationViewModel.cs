using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.ViewModels;

/// <summary>
/// Configuration of a free hand drawing: the drawn path, with the border, fill and timing of every
/// text overlay shape.
/// </summary>
[TextOverlayTypeId("FreeHandDrawShapeConfiguration")]
public class FreeHandDrawShapeConfigurationViewModel : TextOverlayShapeConfiguration, IFreeHandDrawConfiguration
{
    // A new drawing starts with an empty stroke, which the pointer's moves extend.
    private SKPath? _path = new();

    public FreeHandDrawShapeConfigurationViewModel()
    {
    }

    /// <summary>
    /// The path is copied, so drawing on the copy leaves the source unchanged.
    /// </summary>
    public FreeHandDrawShapeConfigurationViewModel(IFreeHandDrawConfiguration other) : base(other)
    {
        _path = other.Path == null ? null : new SKPath(other.Path);
    }

    [DataMember]
    public SKPath? Path
    {
        get => _path;
        set => this.RaiseAndSetIfChanged(ref _path, value);
    }
}
