/*
 * Interacts with the user asynchronously: shows a URL, picks share targets starting from a current
 * selection, and shows a message whose result is a nullable button index.
 */
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Interfaces;

public interface IContentManagementUserInteraction
{
    public Task ShowUrl(string header, string url);

    public Task<ShareWithSelection> SelectShareWith(string header, ShareWithSelection currentSelection);
    
    public Task<int?> ShowMessage(string header, string content, string[] buttons);
}
