/*
 * Keeps an observable list of per-property filter view models over one filterable source and
 * merges their filters into a single predicate registered on that source. Items are found by name
 * and type through AddOrGetProperty, which builds missing ones by reflection from the source's
 * AllItems, the name and an options provider. Adding or removing an item hooks or unhooks its
 * Applied and PropertyChanged events. When an item applies, the combined filter is pushed to the
 * source, each item's values are narrowed by the other items' filters, and FilterApplied is
 * raised.
 */
using DynamicData;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace Pelberia.Controls.ViewModels
{
    public class FilterViewModelCollection : ReactiveObject, IEnumerable<PropertyFilterViewModel>, INotifyCollectionChanged
    {
        /// <summary>
        /// Null after the parameterless constructor until Reset is called; creating an item reads
        /// its AllItems, so a source must be set before items are added.
        /// </summary>
        private IFilterableSource _collection;
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event EventHandler FilterApplied;

        public IFilterableSource Collection
        {
            get
            {
                return _collection;
            }
        }

        private ObservableCollection<PropertyFilterViewModel> _properties = new ObservableCollection<PropertyFilterViewModel>();

        public PropertyFilterViewModel this[int index]
        {
            get
            {
                return _properties[index];
            }
        }

        /// <summary>
        /// Returns the first item with this name, or null. AddOrGetProperty matches on both type
        /// and name, so items of different types can share a name, and only the earlier one is
        /// found here.
        /// </summary>
        public PropertyFilterViewModel this[string propertyName]
        {
            get
            {
                return _properties.FirstOrDefault(prop => prop.PropertyName == propertyName);
            }
        }


        public FilterViewModelCollection()
        {
            _properties.CollectionChanged += properties_CollectionChanged;
        }

        public FilterViewModelCollection(IFilterableSource itemsSource)
            : this()
        {
            this.Reload(itemsSource);
        }

        /// <summary>
        /// Every change is passed on to this collection's own CollectionChanged listeners, but only
        /// Add and Remove actions attach or detach item handlers.
        /// </summary>
        private void properties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (PropertyFilterViewModel property in e.NewItems)
                {
                    property.Applied += Item_FilterApplied;
                    property.PropertyChanged += Item_PropertyChanged;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (PropertyFilterViewModel property in e.OldItems)
                {
                    property.Applied -= Item_FilterApplied;
                    property.PropertyChanged -= Item_PropertyChanged;
                }
            }
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Acts only when an item becomes open and closes all the others, so at most one item stays
        /// open; an item closing changes nothing else.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PropertyFilterViewModel.IsOpen))
            {
                PropertyFilterViewModel openedProperty = sender as PropertyFilterViewModel;
                if (openedProperty.IsOpen)
                {
                    foreach (PropertyFilterViewModel property in _properties)
                    {
                        // The cast to object makes this a reference check, so only the very
                        // instance that opened is skipped.
                        if ((object)property != (object)openedProperty)
                        {
                            property.IsOpen = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the non-null filters of the given items, skipping null items, and returns null
        /// when there are none. Otherwise it returns a predicate that passes an object only if
        /// every collected filter passes it. The filters are copied into an array once, so later
        /// changes to the items do not alter the returned predicate.
        /// </summary>
        private static ItemFilterDelegate GetEffectiveFilter(IEnumerable<PropertyFilterViewModel> properties)
        {
            var allFilters = properties.Where(x => x?.Filter != null).Select(x => x.Filter).ToArray();
            if (!allFilters.Any())
            {
                return null;
            }
            return (object obj) =>
            {
                return allFilters.All(filt => filt(obj));
            };
        }

        private void Item_FilterApplied(object sender, EventArgs e)
        {
            // Stores the combined filter of all items on the source with this collection as key,
            // so applying again replaces the earlier entry; it is null when no item has a filter.
            _collection.Filter.AddOrUpdate(this, GetEffectiveFilter(_properties));
            foreach (PropertyFilterViewModel property in _properties)
            {
                // Each item is offered values filtered by all the other items but not by itself,
                // so its own list still shows values its current filter excludes. For example,
                // with filters on A and B, A's values are narrowed by B's filter only.
                property.UpdateFilterableValues(GetEffectiveFilter(_properties.Where(x => (object)x != (object)property)));
            }
            FilterApplied?.Invoke(this, e);
        }

        #region AddProperty

        public CustomDisplaySimplePropertyFilterViewModel AddOrGetPropertyForCustomDisplaySimplePropertyFilterViewModel(string propertyName, string displayPropertyName, 
            IFilterOptionsProvider filterOptionsProvider)
        {
            // Same look-up-or-create pattern as AddOrGetProperty, but it calls the constructor
            // directly because this type also takes a display property name.
            CustomDisplaySimplePropertyFilterViewModel property = _properties.FirstOrDefault(x => x is CustomDisplaySimplePropertyFilterViewModel && x.PropertyName == propertyName) as CustomDisplaySimplePropertyFilterViewModel;
            if (property == null)
            {
                property = new CustomDisplaySimplePropertyFilterViewModel(this._collection.AllItems, propertyName, displayPropertyName, filterOptionsProvider);
                _properties.Add(property);
            }
            return property;
        }

        public SimplePropertyFilterViewModel AddOrGetProperty(string propertyName, IFilterOptionsProvider filterOptionsProvider)
        {
            return this.AddOrGetProperty<SimplePropertyFilterViewModel>(propertyName, filterOptionsProvider);
        }

        public TProperty AddOrGetProperty<TProperty>(string propertyName, IFilterOptionsProvider filterOptionsProvider) where TProperty : PropertyFilterViewModel
        {
            TProperty property = _properties.FirstOrDefault(x => x is TProperty && x.PropertyName == propertyName) as TProperty;
            if (property == null)
            {
                property = this.CreateProperty<TProperty>(propertyName, filterOptionsProvider);
                _properties.Add(property);
            }
            return property;
        }

        /// <summary>
        /// Passes AllItems, the name and the provider to the best matching public constructor.
        /// Extra optional parameters receive Type.Missing and OptionalParamBinding, so their
        /// declared defaults are used. For example, a constructor with one extra optional parameter
        /// receives four arguments, the last one Type.Missing.
        /// </summary>
        private TProperty CreateProperty<TProperty>(string propertyName, IFilterOptionsProvider filterOptionsProvider) where TProperty : PropertyFilterViewModel
        {
            object[] arguments = new object[] { this._collection.AllItems, propertyName, filterOptionsProvider };
            ConstructorInfo constructor = FindConstructor(typeof(TProperty), arguments);
            ParameterInfo[] parameters = constructor.GetParameters();
            if (parameters.Length > arguments.Length)
            {
                object[] padded = new object[parameters.Length];
                Array.Copy(arguments, padded, arguments.Length);

                for (int i = arguments.Length; i < padded.Length; i++)
                {
                    padded[i] = Type.Missing;
                }
                arguments = padded;
            }
            return (TProperty)constructor.Invoke(BindingFlags.OptionalParamBinding, null, arguments, null);
        }

        /// <summary>
        /// Looks at public constructors whose leading parameters accept the arguments and whose
        /// other parameters are all optional, and picks the one with the fewest parameters. It
        /// throws MissingMethodException when none fits.
        /// </summary>
        private static ConstructorInfo FindConstructor(Type propertyType, object[] arguments)
        {
            return propertyType.GetConstructors(BindingFlags.Instance | BindingFlags.Public)
                .Where(ctor => Matches(ctor.GetParameters(), arguments))
                .OrderBy(ctor => ctor.GetParameters().Length)
                .FirstOrDefault() ?? throw new MissingMethodException(propertyType.FullName, "ctor(IEnumerable, string, IFilterOptionsProvider)");
        }

        private static bool Matches(ParameterInfo[] parameters, object[] arguments)
        {
            // For three arguments, a four-parameter constructor matches only if its fourth
            // parameter is optional and its first three accept the arguments in order.
            bool result = parameters.Length >= arguments.Length &&
                   parameters.Skip(arguments.Length).All(parameter => parameter.IsOptional) &&
                   parameters
                       .Take(arguments.Length)
                       .Select((parameter, index) => IsCompatible(parameter.ParameterType, arguments[index]))
                       .All(compatible => compatible);
            return result;
        }

        private static bool IsCompatible(Type parameterType, object argument)
        {
            // A null argument fits any non-value type; Nullable<T> counts as a value type here, so
            // null does not fit it.
            return argument == null ? !parameterType.IsValueType : parameterType.IsInstanceOfType(argument);
        }

        #endregion

        private void Reload(IFilterableSource source)
        {
            _collection = source ?? throw new ArgumentNullException(nameof(source));
        }

        private void ClearProperties()
        {
            // Walks backward so that removals don't shift the indices still to be visited; each
            // removal raises a Remove change, which unhooks the item's events.
            for (int i = _properties.Count - 1; i >= 0; i--)
            {
                PropertyFilterViewModel property = _properties[i];
                property.IsOpen = false;
                _properties.Remove(property);
            }
        }

        public void CloseAllProperties()
        {
            foreach (PropertyFilterViewModel property in _properties)
            {
                property.IsOpen = false;
            }
        }

        public void ClearAllAppliedFilters()
        {
            // Only items whose RemoveCommand can run now are cleared. The matches are copied first
            // so that the loop does not enumerate _properties while the commands run.
            foreach (PropertyFilterViewModel property in _properties.Where(f => f.RemoveCommand.CanExecute(null)).ToArray())
            {
                property.RemoveCommand.Execute(null);
            }
        }

        public void ApplyPropertyFilter(string propertyName, FilterModel model)
        {
            // Empty names and names with no matching item are ignored silently.
            if (string.IsNullOrEmpty(propertyName))
                return;

            var property = this[propertyName];
            if (property == null)
                return;

            // The item's values are refreshed from the source before the model is loaded and
            // applied.
            property.RefreshValuesFromSource();
            property.LoadFilter(model);
            property.Apply();
        }

        public void Reset(IFilterableSource source)
        {
            // Items are removed before the source is replaced.
            ClearProperties();
            Reload(source);
        }

        #region IEnumerable<PropertyFilterViewModel>

        public IEnumerator<PropertyFilterViewModel> GetEnumerator()
        {
            return _properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
