/*
 * Pairs a request method with an event that signals the text overlay edit flyout should open.
 */
#pragma warning disable SA1600
#pragma warning disable IDE0055

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

public interface IOpenEditTextOverlayFlyoutRequestor
{
    event Action OpenEditTextOverlayFlyoutRequested;

    void RequestOpenEditTextOverlayFlyout();
}
