using Pelberia.Client.Skia.Operations;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// The click behaviour of the text overlay canvas: the base canvas click operations, resolved under
/// the text overlay name.
/// </summary>
public interface ITextOverlayClickOperationsProvider : IClickOperationsProvider;
