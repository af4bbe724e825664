using System.Collections;
using System.Reactive.Subjects;
using Pelberia.Client;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// Represents the view model of a shortcutLayout.
/// </summary>
public class AppActionLayout : IEnumerable<AppAction>, IComparer<AppAction>
{
    /// <summary>
    /// Gets the list of value entries contained in this layout.
    /// </summary>
    protected virtual List<AppAction> Actions { get; } = new();

    /// <summary>
    /// Constructs an empty AppActionLayout.
    /// </summary>
    public AppActionLayout()
    {
    }

    /// <summary>
    /// Constructs an AppActionLayout using configured AppActions.
    /// </summary>
    /// <param name="actions">The values of actions.</param>
    protected AppActionLayout(IEnumerable<AppAction> actions)
    {
        // The input is copied, so later changes to the source sequence do not affect this layout.
        Actions = new List<AppAction>(actions);
    }

    private readonly ISubject<AppAction> _actionSubject = new Subject<AppAction>();

    public IObservable<AppAction> AppActionsObservable => _actionSubject;

    /// <summary>
    /// Returns a list of the AppActions which have an assigned key.
    /// </summary>
    /// <returns>The list of assigned actions.</returns>
    public IEnumerable<AppAction> WithHotkeyAssignments() => this.Where(x => x.Key != HotKey.None);

    /// <summary>
    /// Returns a list of the AppActions:
    /// 1. if searchText is null or empty, an list of all of them, else
    /// 2. filtered by searchText
    /// </summary>
    /// <returns>The list of matching actions.</returns>
    public IEnumerable<AppAction> Filter(string searchText)
    {
        // A blank search returns the live layout, not a snapshot. A filtered search is
        // materialised into a new list.
        return string.IsNullOrWhiteSpace(searchText)
            ? this
            : this.Where(a => (a.Description ?? string.Empty).AnyWordStartsWith(searchText)).ToList();
    }

    /// <summary>
    /// Sorts the AppActions using a specified comparer.
    /// </summary>
    /// <param name="comparer"></param>
    public void Sort(IComparer<AppAction> comparer)
    {
        // Sorting reorders in place and fires no notification.
        Actions.Sort(comparer);
    }

    /// <summary>
    /// Creates a deep copy of the AppActionLayout.
    /// </summary>
    /// <returns>A new AppActionLayout with deep copies of each child view model.</returns>
    public AppActionLayout DeepCopy() => new(this.Select(a => a.DeepCopy()));

    /// <summary>
    /// Discards this shortcuts from the list.
    /// </summary>
    public void Clear()
    {
        Actions.Clear();
        // Null is pushed as a signal that the whole list was emptied, so subscribers must handle a
        // null item.
        _actionSubject.OnNext(null);
    }

    /// <summary>
    /// Gets the shortcut which matches the specified shortcut.
    /// Adds to list and fires undoable addition observable event.
    /// When the shortcuts is was present before, its values are updated.
    /// </summary>
    /// <returns>The shortcut.</returns>
    public AppAction AddOrUpdate(AppAction action)
    {
        // Entries are matched by ActionKey only, so the layout holds at most one action per key
        // when added through this method.
        var stored = Actions.FirstOrDefault(a => a.ActionKey == action.ActionKey);
        if (stored == null)
        {
            Actions.Add(action);
            _actionSubject.OnNext(action);
            return action;
        }
        
        // An existing entry keeps its identity and only takes the other's Key and AlternativeKey.
        // Description and the transient UI flags are not copied.
        stored.UpdateWith(action);
        // The notification carries the incoming action, not the stored one returned to the caller.
        _actionSubject.OnNext(action);
        return stored;
    }

    /// <summary>
    /// Gets the shortcuts which match the specified shortcuts.
    /// Adds non existing shortcuts to list and fires undoable addition observable event.
    /// When the shortcuts was present before, its values are updated.
    /// </summary>
    /// <returns>The shortcuts.</returns>
    public IEnumerable<AppAction> AddOrUpdate(IEnumerable<AppAction> actions)
    {
        // The result keeps input order. If the input repeats an ActionKey, the same stored
        // instance appears more than once.
        IList<AppAction> updated = new List<AppAction>();
        foreach (var action in actions)
        {
            var addedOrUpdated = AddOrUpdate(action);
            updated.Add(addedOrUpdated);
        }

        return updated;
    }

    /// <summary>
    /// Gets the AppAction instance specified by the action key.
    /// </summary>
    /// <param name="actionKey">The action key.</param>
    /// <returns>The shortcut value.</returns>
    public AppAction Get(ActionKeys actionKey) => this.FirstOrDefault(x => x.ActionKey == actionKey);

    /// <summary>
    /// Removes the entry by key.
    /// Fires undoable change event.
    /// </summary>
    /// <returns>The entry key value pair which was removed or null.</returns>
    public AppAction Remove(ActionKeys actionKey)
    {
        var index = Actions.IndexOf(x => x.ActionKey == actionKey);
        if (index == -1)
        {
            return null;
        }

        var removed = Actions[index];
        Actions.RemoveAt(index);
        // Removal reuses the same subject as additions, so subscribers cannot tell an add from a
        // remove by the item alone.
        _actionSubject.OnNext(removed);
        return removed;
    }   
    
    #region IEnumerable implementation

    /// <summary>
    /// Gets the default enumerator.
    /// </summary>
    public IEnumerator<AppAction> GetEnumerator()
    {
        return Actions.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    /// <summary>
    /// Compares actions by their position in this layout.
    /// </summary>
    public int Compare(AppAction x, AppAction y)
    {
        // An action not in this layout gets index -1 and sorts before every present one. Comparing
        // one layout against itself keeps the current order.
        var left = Actions.IndexOf(action => action.ActionKey == x.ActionKey);
        var right = Actions.IndexOf(action => action.ActionKey == y.ActionKey);
        return left.CompareTo(right);
    }
    
    public int Count => Actions.Count;
    
    public AppAction this[int index] => Actions[index];
}
