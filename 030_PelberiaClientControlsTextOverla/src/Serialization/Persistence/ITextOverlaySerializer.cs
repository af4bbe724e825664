/*
 * Turns an element tree or a built version 2 model into JSON; compact omits nulls.
 */
using Pelberia.Client.Controls.TextOverlay.ViewModels.Visitors;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public interface ITextOverlaySerializer
{
    string Serialize(ITextOverlayElement root, bool compact);

    string Serialize(TextOverlayModelV2 root, bool compact);
}
