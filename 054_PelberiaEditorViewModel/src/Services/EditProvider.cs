/*
 * Keeps a thread-safe in-memory map of customer edit states keyed by their data id, and reads or
 * changes the condense-start-late value of a stored edit. Reading uses only the map. Setting
 * changes the edit's data and then pushes the whole edit to the aggregator's edit store. An id
 * must first be registered through AddOrUpdate, or reads return null and writes do nothing.
 */
using System.Collections.Concurrent;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Services;

public class EditProvider : IEditProvider
{
    private readonly IDataAggregator _dataAggregator;
    private ConcurrentDictionary<string, CustomerEditState> _edits = new();

    public EditProvider(IDataAggregator dataAggregator)
    {
        _dataAggregator = dataAggregator;
    }

    public void AddOrUpdate(CustomerEditState edit)
    {
        if (edit == null)
            return;

        // A later edit with the same id replaces the stored one.
        _edits.AddOrUpdate(edit.Data.Id, edit, (_, _) => edit);
    }

    public CustomerEditState GetEdit(string id)
    {
        return string.IsNullOrEmpty(id)
            ? null
            : _edits.TryGetValue(id, out var edit)
                ? edit
                : null;
    }

    private void SaveChanges(CustomerEditState edit)
    {
        if (edit == null)
            return;

        // A failed update is logged and not rethrown, so the changed in-memory value stays and
        // callers see no error.
        try
        {
            _dataAggregator?.Edits.Update(edit);
        }
        catch
        {
            Serilog.Log.Error("Error updating extended data of edit {title} {editId}", edit.Data.Title, edit.Data.Id);
        }
    }

    public int? GetCondenseStartLate(string editId)
    {
        var edit = GetEdit(editId);
        return edit == null
            ? null

            : edit.Data.GetCondenseStartLate();
    }

    public void SetCondenseStartLate(string editId, int? value)
    {
        var edit = GetEdit(editId);
        if (edit == null)
            return;

        edit.Data.SetCondenseStartLate(value);
        SaveChanges(edit);
    }
}
