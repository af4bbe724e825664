/*
 * Contract for asynchronous tag selection: both PickTags overloads resolve to a flag paired with
 * the chosen tag view models, and CreateNewUserTag yields one new tag for a given tagging canvas.
 */
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.ViewModels;

namespace Pelberia.Client.Controls.Tagging.Hierarchy;

public interface ITagPicker
{
    Task<(bool, TagDefinitionViewModel[])> PickTags(TaggingCanvasViewModel taggingCanvas, string title,
            bool populateSelected = true, bool canAcceptEmptyResult = true);
    Task<(bool, TagDefinitionViewModel[])> PickTags(TagHierarchyContainerViewModel tagHierarchyContainer,
        string title, TagDefinitionViewModel[] existingTags = null, TagDefinitionViewModel[] selectedTags = null, bool canAcceptEmptyResult = true,
        string tabToSelect = null);
    Task<TagDefinitionViewModel> CreateNewUserTag(TaggingCanvasViewModel taggingCanvas);

}
