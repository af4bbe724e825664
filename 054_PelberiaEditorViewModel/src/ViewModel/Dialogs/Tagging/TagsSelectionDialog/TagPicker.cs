/*
 * Opens tag-selection dialogs and returns what the user chose. The canvas overload gathers the
 * canvas's tags and forwards to the hierarchy overload, which creates the dialog view model
 * through the DI container, waits for navigation to finish and flattens the accepted result.
 * CreateNewUserTag instead drives a user-tags tab directly in pick-or-create mode and returns the
 * last item it yields.
 */
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging.TagsSelectionDialog;

public class TagPicker(
    IDialogService dialogService,
    IDependencyInjectionContainer diContainer)
    : ITagPicker
{
    /// <summary>
    /// Shows the tag pick dialog.
    /// </summary>
    /// <param name="taggingCanvas">tagging canvas</param>
    /// <param name="title">dialog title</param>
    /// <param name="populateSelected">populate with selected tags (otherwise with all tags)</param>
    /// <param name="canAcceptEmptyResult">can accept empty selection result</param>
    /// <returns>true if accepted, tags if tags are accepted</returns>
    public Task<(bool, TagDefinitionViewModel[])> PickTags(
        TaggingCanvasViewModel taggingCanvas,
        string title,
        bool populateSelected = true,
        bool canAcceptEmptyResult = true)
    {
        // The false call fills existingTags, and when populateSelected is set the true call fills
        // selectedTags; a null passed here becomes an empty array in the overload below.
        return PickTags(
            taggingCanvas.TaggingHierarchy,
            title,
            taggingCanvas.GetShapesTags(false),
            populateSelected ? taggingCanvas.GetShapesTags(true) : null,
            canAcceptEmptyResult);
    }

    public async Task<(bool, TagDefinitionViewModel[])> PickTags(
        TagHierarchyContainerViewModel tagHierarchyContainer,
        string title,
        TagDefinitionViewModel[] existingTags = null,
        TagDefinitionViewModel[] selectedTags = null,
        bool canAcceptEmptyResult = true,
        string tabToSelect = null)
    {
        // Null tag arrays are replaced by empty ones before the dialog view model is created.
        var viewModel = diContainer.CreateInstance<SelectTagDefinitionsDialogViewModel>(
            tagHierarchyContainer,
            ("existingTags", existingTags ?? []),
            ("selectedTags", selectedTags ?? []));

        viewModel.Title = title;
        viewModel.CanAcceptEmptyResult = canAcceptEmptyResult;
        viewModel.InitialSelectedTabName = tabToSelect;

        await dialogService.NavigateToAsync(viewModel);

        // A cancelled dialog gives an empty array. On acceptance every group's values are
        // flattened, keeping only TagDefinitionViewModel entries, so groups holding [A] and [B, C]
        // give A, B, C in the order GetResult lists them.
        return (viewModel.Accepted, viewModel.Accepted ? viewModel.GetResult().SelectMany(p => p.Value.OfType<TagDefinitionViewModel>()).ToArray() : []);
    }

    public async Task<TagDefinitionViewModel> CreateNewUserTag(TaggingCanvasViewModel taggingCanvas)
    {
        // Returns null when no category is named "User Tags" with a non-null GenericItemType,
        // since that type is parsed to build the tab.
        var userTagsCategory = 
            taggingCanvas.TaggingHierarchy.TagCategories.FirstOrDefault(tc => tc.Model.GenericItemType != null && tc.Name == "User Tags");

        if (userTagsCategory == null)
        {
            return null;
        }

        // The tab is disposed when the method returns, after its result has been read.
        using var userTagsTab = diContainer.CreateInstance<TagsWithStorageSelectionTabViewModel>(
            System.Enum.Parse<LanvaLix.Editor.GenericItemType>(userTagsCategory.Model.GenericItemType), 
            userTagsCategory,
            ("existingTags", taggingCanvas.GetShapesTags(false)),
            ("selectedTags", Array.Empty<TagDefinitionViewModel>()));
    
        // After Initialize, the mode flags and assigned tags are set before AddNewItemCommand
        // runs, so the new item is created in pick-or-create mode.
        await userTagsTab.Initialize();
        userTagsTab.IsInitializing = false;
        userTagsTab.IsPickOrCreateMode = true;
        userTagsTab.AssignedTags = taggingCanvas.GetShapesTags(true);
        
        await userTagsTab.AddNewItemCommand.ExecuteAsync();
    
        // The last result item is taken as the newly added tag, or null when the result is empty.
        return userTagsTab.GetResult().LastOrDefault(); 
    }
}
