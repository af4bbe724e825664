/*
 * Single call that opens the tagging pane from a parameter object.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IOpenTaggingPaneService
    {
        void OpenTaggingPane(OpenTaggingParameters parameters);
    }
}
