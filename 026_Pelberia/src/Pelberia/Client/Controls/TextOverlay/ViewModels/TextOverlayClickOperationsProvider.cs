/*
 * Exposes the shared click-operation behavior under the text-overlay provider interface, adding no
 * members.
 */
using Pelberia.Client.Skia.Operations;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels
{
    public class TextOverlayClickOperationsProvider :
        ClickOperationsProvider,
        ITextOverlayClickOperationsProvider
    {
    }
}
