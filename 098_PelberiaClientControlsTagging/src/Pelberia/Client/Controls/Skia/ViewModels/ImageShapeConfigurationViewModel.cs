/*
 * Holds a bordered shape's image settings: source path, raw bytes, and horizontal and vertical
 * alignment. These are reactive properties whose change-notification code comes from the
 * ReactiveUI source generator, so the class and each property must stay partial.
 */
using ReactiveUI.SourceGenerators;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public partial class ImageShapeConfigurationViewModel : BorderedShapeConfigurationViewModel,
    IImageShapeConfiguration
{
    [Reactive] public partial string? ImagePath { get; set; }
    [Reactive] public partial byte[]? ImageData { get; set; }
    [Reactive] public partial Alignment ImageAlignment { get; set; }
    [Reactive] public partial VerticalAlignment ImageVerticalAlignment { get; set; }

    public ImageShapeConfigurationViewModel()
    {
    }

    /// <summary>
    /// Copies go through the generated setters after the base copy. ImageData ends up referencing
    /// the same byte array as other.
    /// </summary>
    public ImageShapeConfigurationViewModel(IImageShapeConfiguration other) : base(other)
    {
        ImagePath = other.ImagePath;
        ImageData = other.ImageData;
        ImageAlignment = other.ImageAlignment;
        ImageVerticalAlignment = other.ImageVerticalAlignment;
    }
}
