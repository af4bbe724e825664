using System.Windows.Input;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// A list whose shown items (<see cref="ListViewModel{T}.ItemsProxy"/>) are the items that pass the given
/// function for the current <see cref="SearchText"/>.
/// </summary>
public class SearchableListFuncViewModel<T> : ListViewModel<T> where T : class
{
    private readonly Func<string, T, bool> _filter;
    private string _searchText;

    public SearchableListFuncViewModel(Func<string, T, bool> filter, IMvvmManager mvvm, IEventManager eventsManager, IDispatcher dispatcher)
        : base(eventsManager, dispatcher)
    {
        _filter = filter;
        SearchCommand = mvvm.CreateCommand(ForceUpdateFilter);
        ResetFilterCommand = mvvm.CreateCommand(ClearAndSearchNow);
        ForceUpdateFilter();
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            if (_searchText == value) return;
            this.RaiseAndSetIfChanged(ref _searchText, value);
            ForceUpdateFilter();
        }
    }

    public ICommand SearchCommand { get; }

    public ICommand ResetFilterCommand { get; }

    /// <summary>Applies the filter again for the current search text.</summary>
    public void ForceUpdateFilter()
    {
        var text = SearchText ?? string.Empty;
        ItemsProxy.Filter.AddOrUpdate(this, item => _filter(text, item));
    }

    /// <summary>Clears the search text and shows the items that pass the empty search.</summary>
    public void ClearAndSearchNow()
    {
        _searchText = string.Empty;
        this.RaisePropertyChanged(nameof(SearchText));
        ForceUpdateFilter();
    }
}
