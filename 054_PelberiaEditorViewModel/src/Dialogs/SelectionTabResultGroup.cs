/*
 * Holds one tab's group of results for display in the selection dialog, together with the tab's
 * command for removing an item. TabsCount and IsLast keep their defaults until the dialog's
 * refresh sets them.
 */
using Pelberia.Editor.Mvvm;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class SelectionTabResultGroup
{
    public ISelectionTabViewModel Tab { get; }
    public string Name { get; }
    public string IconResourceName { get; }
    public IEnumerable<object> Results { get; }
    public virtual IEnumerable<object> SelectedResults { get; }
    
    public IDelegateCommand<object> RemoveFromResultCommand { get; }

    public bool IsResultsEmpty { get; }

    public SelectionTabResultGroup(ISelectionTabViewModel tab, string name, string iconResourceName, IEnumerable<object> results, IEnumerable<object> selectedResults)
    {
        Tab = tab;
        Name = name;
        IconResourceName = iconResourceName;
        Results = results;
        // True only for a non-null, empty sequence; a null Results counts as not empty.
        IsResultsEmpty = results != null && !results.Any();
        SelectedResults = selectedResults;
        // The tab must not be null, since its command is read here.
        RemoveFromResultCommand = tab.RemoveFromResultCommand;        
    }

    public int TabsCount { get; set; }

    public bool IsLast { get; set; }
}
