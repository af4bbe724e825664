/*
 * Builds the image section of the shape property panel with three editors: image path, horizontal
 * alignment and vertical alignment. Each editor reads and writes the shape's image background
 * configuration through CreatePropertyViewModel. Setting a path reads the file bytes into
 * ImageData, passed through ImageCompressor.Compress with 1000 by 1000 limits and quality 85 when
 * compression is on. It then keeps only the file name as ImagePath. Other callers can use the
 * static LoadImageData with their own compression decision.
 */
using Path = System.IO.Path;
using System;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using System.IO;
using System.Reactive.Linq;
using Serilog;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia.Shapes.Abstraction;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class ImagePropertiesViewModel : PropertyGroupViewModel<IShapeImageBackgroundConfiguration>
{
    /// <summary>
    /// These limits and the quality are handed to ImageCompressor.Compress only when compression is
    /// on.
    /// </summary>
    private const int MaxWidth = 1000;
    private const int MaxHeight = 1000;
    private const int JpegQuality = 85;

    /// <summary>
    /// Read through a lambda at load time, so the value current when a path is set decides
    /// compression.
    /// </summary>
    public bool CompressImage { get; set; }
    public ConfigPropertyViewModel<string> ImagePath { get; }
    public ConfigPropertyViewModel<Alignment?> Alignment { get; }
    public ConfigPropertyViewModel<VerticalAlignment?> VerticalAlignment { get; }

    public ImagePropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
        ISchedulerProvider schedulerProvider)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        // A newly chosen path is loaded into the image data at once (compressed when asked).
        ImagePath = CreatePropertyViewModel<string>(CanEditMultipleShapesProperties,
            shape => shape.ImageBackgroundConfiguration()?.ImagePath,
            (shape, path) =>
            {
                // Shapes without an image background configuration are skipped silently.
                if (shape.ImageBackgroundConfiguration() is not { } configuration)
                    return;
                configuration.ImagePath = path;
                LoadImageData(shape, () => CompressImage);
            },
            shouldRefresh: true, propertyName: nameof(ImagePath));
        Alignment = CreatePropertyViewModel<Alignment?>(CanEditMultipleShapesProperties,
            shape => shape.ImageBackgroundConfiguration()?.ImageAlignment,
            (shape, alignment) =>
            {
                // A null alignment leaves the shape unchanged, as does a shape without an image
                // background configuration.
                if (alignment.HasValue && shape.ImageBackgroundConfiguration() is { } configuration)
                    configuration.ImageAlignment = alignment.Value;
            },
            configPropertyChangedName: nameof(IShapeImageBackgroundConfiguration.ImageAlignment), description: nameof(Alignment));
        VerticalAlignment = CreatePropertyViewModel<VerticalAlignment?>(CanEditMultipleShapesProperties,
            shape => shape.ImageBackgroundConfiguration()?.ImageVerticalAlignment,
            (shape, alignment) =>
            {
                if (alignment.HasValue && shape.ImageBackgroundConfiguration() is { } configuration)
                    configuration.ImageVerticalAlignment = alignment.Value;
            },
            configPropertyChangedName: nameof(IShapeImageBackgroundConfiguration.ImageVerticalAlignment), description: nameof(VerticalAlignment));
    }

    /// <summary>
    /// A null or empty path clears ImageData. A path to a file that does not exist leaves both
    /// ImageData and ImagePath unchanged. Otherwise the bytes are stored and ImagePath is cut down
    /// to the file name, so images/court.png becomes court.png.
    /// </summary>
    public static void LoadImageData(IShape shape, Func<bool> shouldCompressFunc)
    {
        var imagePath = shape.ImageBackgroundConfiguration().ImagePath;
        if (string.IsNullOrEmpty(imagePath))
        {
            shape.ImageBackgroundConfiguration().ImageData = null;
            return;
        }

        if (!File.Exists(imagePath))
        {
            return;
        }

        // The compression callback runs only after the existence check, that is, only when a file
        // will actually be read.
        bool shouldCompress = shouldCompressFunc.Invoke();
        shape.ImageBackgroundConfiguration().ImageData = GetImageData(imagePath, shouldCompress);
        // Since only the file name is kept, a later call on the same shape finds the file only if
        // that name resolves relative to the current working directory.
        shape.ImageBackgroundConfiguration().ImagePath = Path.GetFileName(imagePath);
    }

    /// <summary>
    /// Repeats the path checks so it returns null on its own for a missing file, and returns the
    /// raw bytes unchanged when compression is off.
    /// </summary>
    private static byte[]? GetImageData(string imagePath, bool shouldCompress)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
        {
            return null;
        }

        var originalData = File.ReadAllBytes(imagePath);
        return shouldCompress ?  ImageCompressor.Compress(originalData, MaxWidth, MaxHeight, JpegQuality) : originalData;
    }

    /// <summary>
    /// Stores the path and loads its data using the CompressImage value current at that moment.
    /// </summary>
    private void SetImage(IShape shape, string imagePath)
    {
        shape.ImageBackgroundConfiguration().ImagePath = imagePath;
        LoadImageData(shape, () => CompressImage);
    }
}
