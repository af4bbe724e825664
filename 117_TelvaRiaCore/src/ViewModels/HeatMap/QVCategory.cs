/*
 * Builds the quick-filter panel for heat-map shots. Each supported data filter becomes a category
 * holding a leading "Select All" item plus one item per facet. Selecting a facet item underlines
 * every shot its predicate does not filter out. A per-shot count keeps a shot underlined while any
 * selected item still covers it. The Select All item is tri-state and follows the other items.
 * QVViewModel.UpdateFilters rebuilds or reuses categories, then QVCategoryManager.Refresh
 * reapplies underlines and recomputes which items are visible.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using Pelberia.Filtering;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System.Reactive;

namespace TelvaRia.Core.ViewModels.HeatMap
{
    public class QVCategoryManager : INotifyPropertyChanged
    {
        public ReactiveUI.ReactiveList<QVCategory> AllCategories { get; } = new ReactiveUI.ReactiveList<QVCategory>();
        private bool _skipProcessAllItems = false;
        /// <summary>
        /// For each shot, how many selected items currently cover it; the shot is underlined while
        /// this is above zero.
        /// </summary>
        private Dictionary<HeatMapShot, int> _underlinedShots = new Dictionary<HeatMapShot, int>();

        public QVCategoryManager()
        {
            Categories = AllCategories;
        }

        public IEnumerable<HeatMapShot> HeatMapShots { get; set; }
        public IEnumerable<QVCategory> Categories { get; private set; }

        public void Refresh()
        {
            foreach(var category in AllCategories)
            {
                category.RefreshState();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Selecting adds one to the count and returns true. Deselecting subtracts one and returns
        /// whether any cover remains, clamping a negative count back to 0. With refresh set, the
        /// count is left unchanged and only the underline result is returned. Example: a shot
        /// covered by two selected items has count 2; deselecting one leaves 1 (still underlined);
        /// deselecting the other gives 0 (not underlined).
        /// </summary>
        private bool GetAndUpdateHeatMapShotUnderlinedState(HeatMapShot shot, bool isUnderlined, bool refresh)
        {
            if (!_underlinedShots.ContainsKey(shot))
                _underlinedShots.Add(shot, 0);

            if(isUnderlined)
            {
                if (!refresh)
                    _underlinedShots[shot]++;

                return true;
            }
            else
            {
                var count = refresh ? _underlinedShots[shot] : --_underlinedShots[shot];
                if (count < 0)
                    _underlinedShots[shot] = 0;

                return count > 0;
            }
        }

        public void UpdateSelected(QVItem sender, bool refresh = false)
        {
            // A null predicate marks the Select All item. A null selection on it (the mixed state)
            // changes nothing.
            if(sender.Predicate == null)
            {
                if (sender.IsSelected.HasValue)
                {
                    // Process Select All items
                    _skipProcessAllItems = true;
                    foreach(var it in sender.Category.AllItems)
                        it.IsSelected = sender.IsSelected;
                    _skipProcessAllItems = false;
                }
                return;
            }

            // Reads IsSelected.Value, so a facet item must have a non-null selection here.
            foreach (var heatMapShot in HeatMapShots.Where(s=> !sender.Predicate.IsFiltered(s)))
                heatMapShot.UIState.IsUnderlined = GetAndUpdateHeatMapShotUnderlinedState(heatMapShot, sender.IsSelected.Value, refresh);

            // Update SelectAll
            if (!_skipProcessAllItems)
            {
                // Select All mirrors the other visible items. If they all share one value it takes
                // that value; mixed values, or no other items at all, give null. Example: two
                // selected and one unselected produce two groups, so Select All becomes null.
                var selallItem = sender.Category.Items.First(it => it.Predicate == null);
                var itemGroups = Pelberia.Helpers.Except(sender.Category.Items, selallItem).GroupBy(t => t.IsSelected);
                if (itemGroups.Count() == 1)
                    selallItem.IsSelected = itemGroups.First().Key;
                else
                    selallItem.IsSelected = null;
            }
        }

        /// <summary>
        /// A facet item is shown only if at least one current shot passes its predicate; Select All
        /// is always shown.
        /// </summary>
        public bool IsItemVisible(QVItem it)
        {
            if (it.Predicate == null)
                return true; // always show Select All

            return HeatMapShots.Any(s=> !it.Predicate.IsFiltered(s));
        }
    }

    public class QVCategory : INotifyPropertyChanged
    {
        public QVCategory(QVCategoryManager manager, IDataFilter facetCategory, string name)
        {
            Manager = manager;
            FacetCategory = facetCategory;
            Name = name;
        }

        public QVCategoryManager Manager { get; }
        public IDataFilter FacetCategory { get; }

        public string Name { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public IEnumerable<QVItem> AllItems { get; set; } = Enumerable.Empty<QVItem>();

        /// <summary>
        /// Visible subset computed by RefreshState; until the first refresh, Items falls back to
        /// AllItems.
        /// </summary>
        private IEnumerable<QVItem> _items = null;

        public IEnumerable<QVItem> Items { get { return _items ?? AllItems; } }
        public IEnumerable<KeyValuePair<string, IEnumerable<QVItem>>> GroupedItems { get; set; }

        public bool IsVisible { get { return Items.Any(); } }

        /// <summary>
        /// Underlines are reapplied first for items that were selected in the previous visible set,
        /// with refresh set so counts are not raised again. Only afterwards is the visible set
        /// recomputed from AllItems and grouped by GroupName. Change notifications follow once all
        /// three values are final.
        /// </summary>
        internal void RefreshState()
        {
            foreach (var item in Items.Where(t => t.IsSelected == true))
                Manager.UpdateSelected(item, refresh: true);
            _items = AllItems.Where(it => Manager.IsItemVisible(it)).ToArray();
            GroupedItems = Items.GroupBy(t => t.GroupName)
                .Select(v => new KeyValuePair<string, IEnumerable<QVItem>>(v.Key, v)).ToArray();

            RaisePropertyChanged("Items");
            RaisePropertyChanged("IsVisible");
            RaisePropertyChanged("GroupedItems");
        }
    }

    public class QVItem : INotifyPropertyChanged
    {
        public QVItem(QVCategory category, IFilterFacet<HeatMapShot> facet, string groupName, string name, IFilterPredicate<HeatMapShot> predicate)
        {
            Category = category;
            Facet = facet;
            Name = name;
            GroupName = groupName;
            Predicate = predicate;
        }

        public IFilterPredicate<HeatMapShot> Predicate { get; }
        public QVCategory Category { get; }
        public IFilterFacet<HeatMapShot> Facet { get; set; }
        public string Name { get; set; }
        public string GroupName { get; set; }

        /// <summary>
        /// Starts unselected. The setter acts only on a real change and updates the manager before
        /// notifying, so underlines and the Select All state are already current when listeners
        /// run.
        /// </summary>
        private bool? _IsSelected = false;
        public bool? IsSelected {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    Category.Manager.UpdateSelected(this);
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    public class QVViewModel : IQVViewModel
    {
        public QVCategoryManager Manager { get; } = new QVCategoryManager();

        /// <summary>
        /// Each supported filter's initialize callback is awaited one at a time, before the shots
        /// are assigned. HeatMapShots is a deferred LINQ query over the zones, so every later Where
        /// or Any re-reads the zones.
        /// </summary>
        public async Task UpdateFilters(IEnumerable<HeatMapZone> heatMapZones, Filters.ICompositeFilter compositeFilter, Func<IDataFilter, Task> initialize)
        {
            var supported = FiltersQVAdapter.GetSupported(compositeFilter);

            if (initialize != null)
                foreach (var it in supported)
                    await initialize(it.filter);

            Manager.HeatMapShots = heatMapZones.Where(z => z.HasShots).SelectMany(z => z.Shots);
            var allCategories = Manager.AllCategories;

            foreach (var v in supported)
            {
                // Reuse existing categories/items to avoid screen blinking
                var order = v.adapter.GroupAndOrderFacets(v.filter);
                // Categories are matched by filter name, which makes the name their identity
                // across updates.
                var qvCategory = allCategories.FirstOrDefault(c => c.Name == v.filter.Name);
                if (qvCategory == null)
                {
                    qvCategory = new QVCategory(Manager, v.filter, v.filter.Name);
                    allCategories.Add(qvCategory);
                }

                var facetItems = (from fi in order
                                  from f in fi.Value
                                  select new QVItem(qvCategory, f, fi.Key, f.Name, f)).ToList();

                // Null facet and null predicate are what mark this item as Select All elsewhere.
                facetItems.Insert(0, new QVItem(qvCategory, null, null, "Select All", null) { });

                // Items are replaced only when a name or predicate differs. Otherwise the existing
                // item objects, and their selection, are kept and the new list is discarded; newly
                // created items start unselected.
                if (!qvCategory.AllItems.SequenceEqual(facetItems, _qvItemComparer))
                    qvCategory.AllItems = facetItems;
            }

            Manager.Refresh();
        }

        /// <summary>
        /// Predicates are compared by reference. Hashing by name alone stays consistent with this,
        /// because equal items always share a name.
        /// </summary>
        private System.Collections.Generic.IEqualityComparer<QVItem> _qvItemComparer = new Pelberia.Common.Equality.FuncEqualityComparer<QVItem>(
                        (QVItem a, QVItem b) => a.Name == b.Name && a.Predicate == b.Predicate,
                        (QVItem qv) => qv.Name.GetHashCode()
                    );

        /// <summary>
        /// Matching categories are kept but emptied, so the next refresh leaves them with no items
        /// and IsVisible false.
        /// </summary>
        public void ResetFilters(Filters.ICompositeFilter compositeFilter)
        {
            var supported = FiltersQVAdapter.GetSupported(compositeFilter);
            var qvCategories = Manager.AllCategories.ToDictionary(c => c.Name, c => c);
            supported.Where(v => qvCategories.ContainsKey(v.filter.Name)).Select(v => qvCategories[v.filter.Name]).DoNow(
                qvCategory => qvCategory.AllItems = Enumerable.Empty<QVItem>());
            Manager.Refresh();
        }
    }

    class FiltersQVAdapter
    {
        static GenericDataFilterQVSupport _generic = new GenericDataFilterQVSupport();
        /// <summary>
        /// Exact runtime types are matched by GetType() equality, so subclasses of these filters
        /// are not picked up. Every entry uses the same generic adapter.
        /// </summary>
        static Dictionary<Type, IQVSupport> _supported = new Dictionary<Type, IQVSupport>() {
            { typeof(TelvaRia.Model.DataFilters.Players.PlayersFilter), _generic },
            { typeof(TelvaRia.Model.DataFilters.PlayTypesDriveDirections.PlayTypesDriveDirectionsFilter), _generic },
            { typeof(TelvaRia.Model.DataFilters.DerivedFromAfterPass.DerivedFromAfterPassFilter), _generic },
            { typeof(TelvaRia.Model.DataFilters.ShotResults.ShotResultsFilter), _generic },
            { typeof(TelvaRia.Model.DataFilters.ShotTypes.ShotTypesFilter), _generic },
            { typeof(TelvaRia.Model.DataFilters.OutOfBounds.OutOfBoundsTypesFilter), _generic },
            { typeof(TelvaRia.Model.DataFilters.DefenseHalfCourt.DefenseHalfCourtFilter), _generic },
            { typeof(TelvaRia.Model.DataFilters.AssistedBy.AssistedByFilter), _generic },
        };

        /// <summary>
        /// Yields one tuple per registered type, in dictionary order; the filter is null when the
        /// composite has no filter of that type.
        /// </summary>
        public static IEnumerable<(IDataFilter filter, IQVSupport adapter)> GetSupported(Filters.ICompositeFilter composite)
        {
            return _supported.Select(s => (filter: composite.Filters.FirstOrDefault(v=> v.GetType() == s.Key), adapter: s.Value));
        }
    }


    public class GenericDataFilterQVSupport : IQVSupport
    {
        static KeyValuePair<string, IEnumerable<IFilterFacet<HeatMapShot>>> kvp(string name, IEnumerable<IFilterFacet<HeatMapShot>> shots)
            => new KeyValuePair<string, IEnumerable<IFilterFacet<HeatMapShot>>>(name, shots);

        /// <summary>
        /// A SubCompositeFilter gives one group per facet group, keyed by that group's filter name.
        /// Any other filter gives a single group with a null key, and that null becomes the items'
        /// GroupName.
        /// </summary>
        public IEnumerable<KeyValuePair<string, IEnumerable<IFilterFacet<HeatMapShot>>>> GroupAndOrderFacets(IDataFilter filter)
        {
            if(filter is Model.DataFilters.SubCompositeFilter scf)
                return scf.FacetGroups.Select(fg=> kvp((fg as IDataFilter).Name, fg.AllFacets)).ToArray();
            else
                return new[] { kvp(null, filter.AllFacets) };
        }
    }
}
