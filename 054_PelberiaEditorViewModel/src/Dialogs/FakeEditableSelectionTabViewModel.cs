/*
 * A selection tab that holds nothing and edits nothing: every override gives back null, false, an
 * empty sequence or a completed task with null, and adding new items is turned off. Only its
 * constructor passes work on, handing the three brokers to the base class.
 */
using Pelberia.Editor.ViewModel.Brokers;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class FakeEditableSelectionTabViewModel : SelectionTabViewModel<object, object>
{
    public FakeEditableSelectionTabViewModel(AppBroker appBroker, InfrastructureBroker infrastructureBroker, ContextBroker contextBroker) : base(appBroker, infrastructureBroker, contextBroker)
    {
    }

    public override string PluralName => null;

    public override bool CanAddNewItems => false;

    /// <summary>
    /// Gives an empty sequence, not null, so enumerating the available items yields no items.
    /// </summary>
    protected override Task<IEnumerable<object>> GetAllAvailableItems() => Task.FromResult(Array.Empty<object>().AsEnumerable());

    protected override object GetExistingItem(string newName) => null;

    protected override Task<object> CreateNewItem(string newName) => Task.FromResult<object>(null);

    protected override string GetSortingFieldName() => null;

    protected override string GetDisplayText(object item) => null;

    protected override bool FilterItem(string filterText, object item) => false;

    /// <summary>
    /// A null error for every value and editing item means no validation error is reported.
    /// </summary>
    protected override string GetValidationError(object newValue, object editingItem) => null;

    protected override object GetEditValue(object item) => null;

    protected override void SetEditedValue(object item, object newValue)
    {
    }
}
