/*
 * Declares the contract for one tab of a selection dialog. It exposes naming text, an icon
 * resource name, the current results and their groups, and commands to add new items or remove a
 * result.
 */
using ReactiveUI;
using System.ComponentModel;
using System.Reactive;
using System.Threading.Tasks;
using Pelberia.Editor.Mvvm;

namespace Pelberia.Editor.ViewModel.Dialogs;

public interface ISelectionTabViewModel : INotifyPropertyChanged
{
    string PluralName { get; }
    string SingularName { get; }
    string PluralGroupName { get; }
    string SingularGroupName { get; }
    int ResultItemsCount { get; }
    bool CanAddNewItems { get; }
    object[] GetResult();

    Task Initialize();
    IEnumerable<object> Results { get; }
    /// <summary>
    /// Unlike the other properties, this one has a setter, so code outside the tab can change it.
    /// </summary>
    bool IsInitializing { set; get; }
    string GetDisplayText(object item);
    bool GetIsSelected(object item);
    SelectionTabResultGroup[] GetResultGroups();
    IDelegateCommand<object> RemoveFromResultCommand { get; }
    ReactiveCommand<Unit, Unit> AddNewItemCommand { get; }
   string IconResourceName { get; }
}
