using System.ComponentModel;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Interface for shapes configurator wrapper
/// </summary>
public interface IShapeConfiguration : INotifyPropertyChanged
{
    /// <summary>
    /// OrderId gives the shape's place in the drawing order.
    /// </summary>
    int OrderId { get; set; }
}
