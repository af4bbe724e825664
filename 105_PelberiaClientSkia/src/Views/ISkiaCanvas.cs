using Pelberia.Client.Skia.Interfaces;
using System.ComponentModel;

namespace Pelberia.Client.Skia.Views;

/// <summary>
/// A canvas view of any view model type.
/// </summary>
public interface ISkiaCanvas : ICanvasVisualControl, ICanvasBaseControl
{
}

/// <summary>
/// T has to raise property change events, because the canvas reacts to changes in its view model.
/// </summary>
public interface ISkiaCanvas<T> : ISkiaCanvas, ICanvasVisualControl, IMouseInteractive, ICanvasBaseControl where T : INotifyPropertyChanged
{
    T ViewModel { get; set; }
}
