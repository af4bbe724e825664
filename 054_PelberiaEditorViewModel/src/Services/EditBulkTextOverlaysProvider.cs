using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Data;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.ViewModel.Services;

/// <summary>
/// The bulk text overlays of one edit: one overlay configuration per playlist column, kept in
/// memory while panels of the edit are open and written to the edit on save.
/// </summary>
public sealed class EditBulkTextOverlaysProvider : IDisposable
{
    private readonly CustomerEditState _edit;
    private readonly IBulkTextOverlayPersistence _persistence;
    private readonly ITextOverlayShapeFactory _shapeFactory;
    private readonly Func<CustomerEditState, Task> _saveEdit;
    private readonly Func<string, BasePlaylistViewColumn> _createCategoryColumn;
    private readonly List<BasePlaylistViewColumn> _columns;

    public EditBulkTextOverlaysProvider(
        CustomerEditState edit,
        IEnumerable<BasePlaylistViewColumn> columns,
        IBulkTextOverlayPersistence persistence,
        ITextOverlayShapeFactory shapeFactory,
        Func<CustomerEditState, Task> saveEdit,
        Func<string, BasePlaylistViewColumn> createCategoryColumn)
    {
        _edit = edit ?? throw new ArgumentNullException(nameof(edit));
        _persistence = persistence ?? throw new ArgumentNullException(nameof(persistence));
        _shapeFactory = shapeFactory ?? throw new ArgumentNullException(nameof(shapeFactory));
        _saveEdit = saveEdit ?? throw new ArgumentNullException(nameof(saveEdit));
        _createCategoryColumn = createCategoryColumn ?? throw new ArgumentNullException(nameof(createCategoryColumn));
        _columns = columns.ToList();

        OverlayModel = _persistence.GetBulkTextOverlays(edit.Data) ?? new TextOverlayModelV2();
        foreach (var column in _columns)
        {
            AddMissingConfiguration(column);
        }
    }

    /// <summary>
    /// Raised when columns (user tag categories) were added.
    /// </summary>
    public event EventHandler<BulkTextOverlayColumnsChangedEventArgs>? ColumnsChanged;

    public string EditId => _edit.Data.Id;

    public TextOverlayModelV2 OverlayModel { get; }

    public IEnumerable<BulkTextOverlayShapeConfiguration> GetConfigurations()
        => OverlayModel.TextOverlays.Select(o => o.Data?.ShapeConfiguration).OfType<BulkTextOverlayShapeConfiguration>();

    public BasePlaylistViewColumn? GetColumn(string columnId) => _columns.FirstOrDefault(c => c.Id == columnId);

    /// <summary>
    /// Adds a column and an overlay configuration for each category that has none yet; categories
    /// match headers without regard to case.
    /// </summary>
    public void EnsureUserTagCategories(IEnumerable<string> categoryNames)
    {
        var added = false;
        foreach (var category in categoryNames.Distinct(StringComparer.CurrentCultureIgnoreCase))
        {
            if (_columns.Any(c => string.Equals(c.Header, category, StringComparison.CurrentCultureIgnoreCase)))
            {
                continue;
            }

            var column = _createCategoryColumn(category);
            _columns.Add(column);
            AddMissingConfiguration(column);
            added = true;
        }

        if (added)
        {
            ColumnsChanged?.Invoke(this, new BulkTextOverlayColumnsChangedEventArgs());
        }
    }

    /// <summary>
    /// Writes the overlays into the edit and saves it.
    /// </summary>
    public void SetOverlaysToEditAndSave()
    {
        _persistence.SetBulkTextOverlays(_edit.Data, OverlayModel);
        _ = SaveAsync();

        async Task SaveAsync()
        {
            try
            {
                await _saveEdit(_edit);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Saving the bulk text overlays of edit {EditId} failed", EditId);
            }
        }
    }

    /// <summary>
    /// Gives the configuration the default look of a bulk text overlay again.
    /// </summary>
    public void ResetConfiguration(BulkTextOverlayShapeConfiguration configuration)
    {
        var shape = _shapeFactory.Create(ShapeType.BulkTextOverlay, Guid.NewGuid(), configuration);
        configuration.ResetToDefaults([shape], _shapeFactory.GetDefaultConfiguration);
    }

    /// <summary>
    /// A new column's overlay starts hidden, with the column's header, width and placement.
    /// </summary>
    private void AddMissingConfiguration(BasePlaylistViewColumn column)
    {
        if (GetConfigurations().Any(c => c.ColumnId == column.Id))
        {
            return;
        }

        var configuration = (BulkTextOverlayShapeConfiguration)_shapeFactory.GetDefaultConfiguration(ShapeType.BulkTextOverlay);
        configuration.ColumnId = column.Id;
        configuration.Header = column.Header;
        configuration.IsVisible = false;
        configuration.IsVisibleWhenHasData = column.IsBulkTextOverlayVisibleWhenHasData;
        configuration.IsIgnoringHeader = column.IsBulkTextOverlayIgnoringHeader;
        configuration.LogicalWidth = column.BulkTextOverlayLogicalWidth;
        configuration.BulkTextOverlayPlacementOrder = column.BulkTextOverlayPlacementOrder;

        OverlayModel.TextOverlays.Add(new TextOverlayData
        {
            Data = new KnownTextOverlayData
            {
                Id = Guid.NewGuid().ToString(),
                Type = ShapeType.BulkTextOverlay,
                ShapeConfiguration = configuration,
            },
        });
    }

    public void Dispose() => ColumnsChanged = null;
}
