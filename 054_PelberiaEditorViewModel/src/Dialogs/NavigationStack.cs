/*
 * Groups open dialogs into one list per window. A dictionary maps each window view model to its
 * list. An item whose view model is a window starts a new list with itself as root. Other items
 * join the list that holds their parent dialog, or else the first list. Add and Remove keep each
 * view model's NavigationStackItem back-reference in step. When a removal empties a list, the
 * whole window entry is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class NavigationStack
    {
        private class NavigationList : List<NavigationStackItem>
        {
        }
        /// <summary>
        /// The first entry of each list is the window item that created it, and the last entry is
        /// the current top.
        /// </summary>
        private readonly IDictionary<WindowViewModel, NavigationList> _navigationStackForWindows = new Dictionary<WindowViewModel, NavigationList>();

        private IEnumerable<NavigationList> NavigationStacks
        {
            get
            {
                foreach (var navigationStack in _navigationStackForWindows.Values)
                    yield return navigationStack;
            }
        }

        /// <summary>
        /// Whichever list the dictionary enumerates first; null when no window is registered.
        /// </summary>
        private NavigationList DefaultNavigationStack => _navigationStackForWindows.Values.FirstOrDefault();

        public NavigationStackItem GetCurrentItem()
        {
            if (_navigationStackForWindows.Count == 0)
                return null;
            // Returns the top of the default list; null when there are no windows or that list is
            // empty.
            return _navigationStackForWindows.First().Value.LastOrDefault();
        }

        public NavigationStackItem GetCurrentItem(Func<NavigationStackItem, bool> predicate)
        {
            foreach (var stack in NavigationStacks)
                if (stack.FirstOrDefault(predicate) != null)
                    return stack.Last();

            return null;
        }

        public void Add(NavigationStackItem dialog, DialogViewModel source = null)
        {
            // Placement is done first, so if GetNavigationList throws, the back-reference is left
            // unset.
            AddToNavigationStack(dialog, source);
            
            if (dialog.ViewModel != null)
                dialog.ViewModel.NavigationStackItem = dialog;
        }

        public void Remove(NavigationStackItem dialog)
        {

            var found = false;
            NavigationList navigationStackToRemove = null;
            foreach (var navStack in NavigationStacks)
            {
                if (navStack.Contains(dialog))
                {
                    navStack.Remove(dialog);
                    found = true;
                    // A list that still has items stays registered; only an emptied list is marked
                    // for removal from the dictionary.
                    if (navStack.Count != 0) 
                        break;
                    navigationStackToRemove = navStack;
                    break;
                }
            }

            if (!found)
                throw new ArgumentException($"The navigation stack does not contain {dialog}.");

            if (navigationStackToRemove != null)
            {
                // Reverse lookup by list reference to find the window key; the dictionary is
                // changed only after the loop, so enumeration is not broken.
                var (windowViewModel, _) = _navigationStackForWindows.FirstOrDefault(kv => kv.Value == navigationStackToRemove);
                if (windowViewModel != null)
                    _navigationStackForWindows.Remove(windowViewModel);
            }

            if (dialog.ViewModel != null)
                dialog.ViewModel.NavigationStackItem = null;
        }

        public NavigationStackItem GetItem(Func<NavigationStackItem, bool> predicate)
        {
            foreach (var stack in NavigationStacks)
            {
                var item = stack.FirstOrDefault(predicate);
                if (item != null)
                    return item;
            }

            return null;
        }

        public IEnumerable<NavigationStackItem> GetAllItems()
        {
            // Distinct drops repeats of the same item instance across lists.
            return NavigationStacks.SelectMany(s => s).Distinct();
        }

        private IEnumerable<KeyValuePair<WindowViewModel, NavigationList>> GetWindowItems()
        {
            // Windows whose stacks are empty are skipped.
            return _navigationStackForWindows.Where(x => _navigationStackForWindows[x.Key].Any()).Select(x => new KeyValuePair<WindowViewModel, NavigationList>(x.Key, x.Value));
        }

        public IEnumerable<NavigationStackItem> GetWindows()
        {
            // Yields the root item of each non-empty list, which is the item that was added for
            // that window.
            return _navigationStackForWindows.Where(x => _navigationStackForWindows[x.Key].Any()).Select(x => x.Value.First());
        }

        public IEnumerable<WindowViewModel> GetWindowViewModels() => GetWindowItems().Select(x => x.Key);

        /// <summary>
        /// Items created without a view model contribute null entries here.
        /// </summary>
        public IEnumerable<DialogViewModel> GetDialogViewModels() => _navigationStackForWindows.SelectMany(s => s.Value).Select(d => d.ViewModel);

        public NavigationStackItem GetRootItem(Func<NavigationStackItem, bool> predicate)
        {
            // Like GetCurrentItem(predicate), but returns the bottom (window) item of the matching
            // list.
            foreach (var stack in NavigationStacks)
                if (stack.FirstOrDefault(predicate) != null)
                    return stack.First();

            return null;
        }

        /// <summary>
        /// Empties each stack and removes the window keys, so the same window view model can be
        /// added again.
        /// </summary>
        public void Clear()
        {
            // Emptying the lists before clearing the dictionary also empties any list a caller
            // reached through an earlier enumeration.
            foreach (var stack in NavigationStacks)
                stack.Clear();
            _navigationStackForWindows.Clear();
        }

        protected void AddToNavigationStack(NavigationStackItem navigationStackItem, DialogViewModel parent = null) => GetNavigationList(navigationStackItem, parent).Add(navigationStackItem);

        /// <summary>
        /// Example: adding window item W creates [W]; adding dialog D with W's view model as parent
        /// gives [W, D]; adding E with no parent appends to the first list.
        /// </summary>
        private NavigationList GetNavigationList(NavigationStackItem navStackItem, DialogViewModel parentDialog = null)
        {
            if (navStackItem.ViewModel is WindowViewModel navWindow)
            {
                var newStack = new NavigationList();
                // Dictionary.Add throws if this window view model is already registered, so the
                // same window cannot be added twice without removing it first.
                _navigationStackForWindows.Add(navWindow, newStack);
                return newStack;
            }

            if (parentDialog == null)
                return DefaultNavigationStack ?? throw new ArgumentException($"Cannot determine navigation stack for {navStackItem.ViewModel} as no parent has been specified.");

            foreach (var stack in NavigationStacks)
                if (stack.FirstOrDefault(item => item.ViewModel == parentDialog) != null)
                    return stack;

            // Reached when a parent is given but no list holds an item with that view model.
            throw new ArgumentException($"No navigation stack found for {parentDialog}.");
        }
    }
}
