/*
 * Adds a single Selected item to the loadable collection and keeps it across loads according to
 * PreserveSelectionType. When T implements ISelectableModel and syncIsSelected is true, item
 * IsSelected flags and Selected follow each other: the setter clears the old item's flag and sets
 * the new one's, and an item switching its flag updates Selected. The _isSelectedChanging flag
 * stops the setter's own flag writes from returning through ItemChanged. LoadInternal remembers
 * the selection, may clear it before the base load, and restores it afterwards if the reloaded
 * items contain it.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;

namespace Pelberia.Common.Collections
{
    public class LoadableCollectionEx<T> : LoadableCollection<T>, ILoadableCollectionEx<T>
    {
        private bool _isSelectedChanging;

        private Lazy<IObservable<T>> _selectedObservable;

        public PreserveSelectionType PreserveSelectionType { get; set; } = PreserveSelectionType.None;

        private T _selected;

        public LoadableCollectionEx(bool syncIsSelected = true, bool isInitialLoading = false) : base(isInitialLoading)
        {
            // we resolve skipping 1 value for be skip the default selected value on subscription
            _selectedObservable = new Lazy<IObservable<T>> (() => this.WhenAnyValue(t => t.Selected).Skip(1));

            if (syncIsSelected && typeof(ISelectableModel).GetTypeInfo().IsAssignableFrom(typeof(T).GetTypeInfo()))
            {
                // Needed so that ItemChanged reports property changes raised by the items.
                ChangeTrackingEnabled = true;

                this.ItemChanged.Where(args => args.PropertyName == nameof(ISelectableModel.IsSelected) && !_isSelectedChanging)
                    .Subscribe(args =>
                    {
                        var item = args.Sender as ISelectableModel;

                        // Turning an item's flag on makes it Selected, which clears the previous
                        // item's flag; turning it off clears Selected only if it was that item.
                        if (item.IsSelected)
                            Selected = args.Sender;
                        else if (Equals(Selected, args.Sender))
                            Selected = default(T);
                    }
                    );
            }


        }

        public T Selected
        {
            get { return _selected; }
            set
            {
                if (!Equals(_selected, value))
                {
                    _isSelectedChanging = true;
                    // Taken before the change so HasSelection is raised only when it flips, for
                    // example from null to an item.
                    var hasSelection = HasSelection;

                    // Deselect the previous selected item
                    if (_selected is ISelectableModel previousSelected)
                        previousSelected.IsSelected = false;

                    this.RaisePropertyChanging(nameof(Selected));
                    _selected = value;
                    this.RaisePropertyChanged(nameof(Selected));
                    
                    // Select the new selected item
                    if (_selected is ISelectableModel newSelected)
                        newSelected.IsSelected = true;

                    if (hasSelection != HasSelection)
                    {
                        this.RaisePropertyChanged(nameof(HasSelection));
                    }

                    _isSelectedChanging = false;
                }
            }
        }

        public bool HasSelection => Selected != null;

        public Func<T, T> SelectedPredicate { get; set; }

        public IObservable<T> SelectedChanged => _selectedObservable.Value;
        
        protected override async Task LoadInternal(CancellationToken token, bool checkConditionToLoad = true)
        {
            // Read once, so changing PreserveSelectionType during the await does not alter this
            // load's steps.
            var preserveSelected = PreserveSelectionType;
            if (preserveSelected == PreserveSelectionType.None)
            {
                await base.LoadInternal(token, checkConditionToLoad);
            }
            else
            {
                var selected = Selected;
                if (preserveSelected.HasFlag(PreserveSelectionType.ResetBeforeLoad))
                {
                    Selected = default;
                }

                await base.LoadInternal(token, checkConditionToLoad);

                if (preserveSelected.HasFlag(PreserveSelectionType.SetAfterLoad))
                {
                    // A selection made during the load, such as an item's IsSelected turning on,
                    // takes the place of the remembered one.
                    if (!Equals(Selected, default(T)))
                    {
                        selected = Selected; // transfer the current selected value
                    }

                    if (SelectedPredicate != null)
                    {
                        selected = SelectedPredicate(selected);
                    }

                    if (Contains(selected))
                    {
                        // Clearing the field first makes the setter see a change even for the same
                        // instance, so its flag and notifications are set again.
                        _selected = default;
                        Selected  = selected;
                    }
                    else
                    {
                        // Without a match in the reloaded items the selection ends empty.
                        Selected = default;
                    }
                }
            }
        }
    }
}
