/*
 * Mutable image settings held as strings: path, inline data, and horizontal and vertical
 * alignment.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;

public interface IImageInfo
{
    string ImagePath { get; set; }

    string ImageData { get; set; }

    string ImageAlignment { get; set; }

    string ImageVerticalAlignment { get; set; }
}
