/*
 * Keeps a list of items plus a selection for a view, with the item list and the selected-items
 * collection both built on the given dispatcher. Selection can be set as one SelectedItem or
 * through SelectedItems, and changes to either raise SelectionChanged.
 */
using System.Linq;
using ReactiveUI.SourceGenerators;
using Pelberia.Controls;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Utilities;

namespace Pelberia.Editor.ViewModel.Abstract;

public partial class ListViewModel<T> : ReactiveViewModelWithEvents where T : class
{
    private T _selectedItem;

    public ListViewModel(IEventManager eventsManager, IDispatcher dispatcher, IEnumerable<T> items = null)
        : base(eventsManager)
    {
        // A null items argument yields an empty list.
        Items = new ObservableCollectionEx<T>(dispatcher, items ?? []);
        ItemsProxy = new ListProxy<T>(Items);

        SelectedItems = new ObservableCollectionEx<T>(dispatcher);

        SelectedItems.CollectionChanged += (_, _) => { SelectionChanged?.Invoke(); };
    }

    public ObservableCollectionEx<T> Items { get; }

    public ListProxy<T> ItemsProxy { get; }

    public T SelectedItem
    {
        // An explicitly set item wins; otherwise the first of SelectedItems is used, or null when
        // it is empty.
        get => _selectedItem ?? SelectedItems.FirstOrDefault();
        set
        {
            // SelectionChanged fires only when the call reports a change, so assigning the current
            // value again raises nothing.
            if (this.TrySetAndRaiseIfChanged(ref _selectedItem, value))
                SelectionChanged?.Invoke();
        }
    }

    public ObservableCollectionEx<T> SelectedItems { get; private set; }

    public bool HasSelection => SelectedItem != null || SelectedItems.Any();

    public event Action SelectionChanged;

    [Reactive] public partial bool IsLoading { get; set; }
}
