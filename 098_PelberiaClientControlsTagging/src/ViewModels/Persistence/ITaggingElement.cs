/*
 * Lets a visitor process an element, with a VizCanvas2 container passed through the call.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

public interface ITaggingElement
{
    void Accept(ITaggingElementVisitor visitor, VizCanvas2 container);
}
