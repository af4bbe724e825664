/*
 * Holds the image paths of an overlay image shape as reactive properties. ImagePath and
 * ImageOriginalFileName are data members, while ImageRuntimePath is excluded. The copy constructor
 * copies all three without raising notifications.
 */
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

[TextOverlayTypeId("ImageShapeConfiguration")]
public class ImageShapeConfigurationViewModel : TextOverlayShapeConfiguration, IImageConfiguration
{
    private string? _imagePath;
    private string? _imageOriginalFileName;
    private string? _imageRuntimePath;

    /// <summary>
    /// All three paths start as null.
    /// </summary>
    public ImageShapeConfigurationViewModel()
    { }

    public ImageShapeConfigurationViewModel(IImageConfiguration other)
        : base(other)
    {
        _imagePath = other.ImagePath;
        _imageRuntimePath = other.ImageRuntimePath;
        _imageOriginalFileName = other.ImageOriginalFileName;
    }

    [DataMember]
    public string? ImagePath
    {
        get => _imagePath; 
        set => this.RaiseAndSetIfChanged(ref _imagePath, value);
    }
    
    /// <summary>
    /// Because of IgnoreDataMember it is not written out, so after deserialization it stays null
    /// until assigned.
    /// </summary>
    [IgnoreDataMember]
    public string? ImageRuntimePath
    {
        get => _imageRuntimePath; 
        set => this.RaiseAndSetIfChanged(ref _imageRuntimePath, value);
    }


    [DataMember]
    public string? ImageOriginalFileName { 
        get => _imageOriginalFileName; 
        set => this.RaiseAndSetIfChanged(ref _imageOriginalFileName, value);
    }
}
