/*
 * Builds an EditBulkTextOverlaysProvider over one Title column. It fakes the persistence to
 * capture the saved model and counts save callbacks and ColumnsChanged events. Adding user tag
 * categories creates one column per new category through the factory passed last. Saving writes
 * the provider's OverlayModel to the persistence and calls the save delegate.
 */
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Model.Playlist;
using Pelberia.Editor.ViewModel.Services;
using LanvaLix.Editor;

namespace Pelberia.Tests.Editor;

public class BulkTextOverlaysProviderTests
{
    /// <summary>
    /// A column with only an id and a header. It supplies no selector source and no value.
    /// </summary>
    private sealed class Column(string id, string header) : BasePlaylistViewColumn(id, header)
    {
        public override IPlaylistViewColumnSelectorSource GetSelectorSource(IPlaylistViewColumnContent row) => null!;
        public override object? GetValue(IPlaylistViewColumnSelectorSource source) => null;
    }

    /// <summary>
    /// Captures the model passed to SetBulkTextOverlays so the test can compare it with
    /// OverlayModel.
    /// </summary>
    private sealed class Persistence : IBulkTextOverlayPersistence
    {
        public TextOverlayModelV2? Saved;
        public TextOverlayModelV2 GetBulkTextOverlays(CustomerEdit edit) => null!;
        public void SetBulkTextOverlays(CustomerEdit edit, TextOverlayModelV2 model) => Saved = model;
    }

    [Fact]
    public void Each_column_and_each_new_user_tag_category_gets_one_hidden_overlay_and_saving_writes_them_to_the_edit()
    {
        var persistence = new Persistence();
        var saved = 0;
        var provider = new EditBulkTextOverlaysProvider(
            new CustomerEditState(new CustomerEdit { Id = "e1" }),
            [new Column("Title", "Title")],
            persistence,
            new ShapeFactory(),
            _ => { saved++; return Task.CompletedTask; },
            category => new Column("cat:" + category, category));
        var changes = 0;
        provider.ColumnsChanged += (_, _) => changes++;

        // Fruits and fruits count as one category, and Title is already a column. So only
        // cat:Fruits is added, and ColumnsChanged fires once.
        provider.EnsureUserTagCategories(["Fruits", "fruits", "Title"]);
        provider.SetOverlaysToEditAndSave();

        Assert.Equal(["Title", "cat:Fruits"], provider.GetConfigurations().Select(c => c.ColumnId));
        // New overlays start hidden, the Title column's overlay as well as the added category's.
        Assert.All(provider.GetConfigurations(), c => Assert.False(c.IsVisible));
        Assert.Equal(1, changes);
        Assert.Same(provider.OverlayModel, persistence.Saved);
        Assert.Equal(1, saved);
    }
}
