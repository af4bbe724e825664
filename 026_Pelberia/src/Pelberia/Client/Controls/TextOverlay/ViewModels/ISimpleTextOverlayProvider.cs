/*
 * Exposes a single readable and writable string holding a simple text overlay.
 */
#pragma warning disable SA1600
namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

public interface ISimpleTextOverlayProvider
{
    string SimpleTextOverlay { get; set; }
}
