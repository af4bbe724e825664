using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Image shapes carry border, fill and border thickness; the image file is tracked by three
/// independent strings: stored path, runtime path and original file name.
/// </summary>
public interface IImageConfiguration : ITextOverlayShapeConfiguration,
                                       IRotatableRectangleBaseConfiguration,
                                       IRectangleBaseConfiguration,
                                       IShapeConfigurationWithBorder,
                                       IShapeConfigurationWithFill,
                                       IShapeConfigurationWithBorderThickness
{
    /// <summary>
    /// Gets or sets the imagePath.
    /// </summary>
    string ImagePath { get; set; }

    /// <summary>
    /// Gets or sets the imageRuntimePath.
    /// </summary>
    string ImageRuntimePath { get; set; }

    /// <summary>
    /// Gets or sets the imageOriginalFileName.
    /// </summary>
    string ImageOriginalFileName { get; set; }
}
