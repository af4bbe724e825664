/*
 * Builds a three-level folder chain and checks that expanding a new folder's ancestors opens the
 * root and the parent but leaves the new folder collapsed.
 */
using DynamicData.Kernel;
using Pelberia.Editor.ViewModel.Panels.Folders;

namespace Pelberia.Tests.EditorApp;

public class EditsPanelFolderTests
{
    [Fact]
    public void A_new_folder_shows_because_every_folder_above_it_expands()
    {
        var root = new FolderViewModel(new FolderModel("root", 0, "Root", null, false, null), Optional<FolderViewModel>.None, true, false);
        var parent = new FolderViewModel(new FolderModel("p", 0, "Drills", "root", true, null), root, false, false);
        var added = new FolderViewModel(new FolderModel("n", 0, "New Folder", "p", true, null), parent, false, false);

        // Walks up from the added folder through each parent above it.
        added.ExpandAllParents();

        Assert.True(root.IsExpanded);
        Assert.True(parent.IsExpanded);
        Assert.False(added.IsExpanded);
    }
}
