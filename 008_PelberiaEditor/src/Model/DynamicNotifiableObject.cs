/*
 * Provides a bindable object whose members can be real properties or dynamic values stored by
 * name. Dynamic reads and writes, and the string indexer, all go to one concurrent dictionary.
 * Dynamic reads fall back to public properties found by reflection. Writes through the indexer
 * raise PropertyChanged for the column name, and the Set helpers raise it for real properties only
 * when the value differs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace Pelberia.Editor.Model
{
    public class DynamicNotifiableObject : DynamicObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises one notification per name, in the order given.
        /// </summary>
        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            if (propertyNames == null) throw new ArgumentNullException("propertyNames");
            foreach (string propertyName in propertyNames) RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Holds the dynamic values by name. GetDynamicMemberNames reports only these keys, not the
        /// real properties.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _dynamicData = new ConcurrentDictionary<string, object>();

        public override IEnumerable<string> GetDynamicMemberNames() => _dynamicData.Keys;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // A stored value wins over a real property with the same name.
            if (_dynamicData.TryGetValue(binder.Name, out result))
            {
                return true;
            }
            // Fallback to real property
            var realProperty = GetType().GetProperty(binder.Name);
            if (realProperty is not null)
            {
                result = realProperty.GetValue(this);
                return true;
            }
            result = null;
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Writes always go to the dictionary, even when a real property has that name, and
            // later dynamic reads of that name then return the stored value.
            this[binder.Name] = value;
            return true;
        }

        public object this[string columnName]
        {
            get
            {
                // Return whatever is in the dictionary; null if missing
                _dynamicData.TryGetValue(columnName, out var data);
                return data;
            }
            set
            {
                object oldValue = null;
                // oldValue is set only inside the update callback, so it stays null when the key
                // is new.
                var result = _dynamicData.AddOrUpdate(columnName, value, (key, ov) =>
                {
                    oldValue = ov;
                    return value;
                });
                
                // Uses reference comparison, so a value type boxed again counts as changed.
                // Setting null on a missing key raises nothing, because both value and oldValue
                // are null.
                if (value != oldValue && value == result)
                {
                    // Fire notification if the value actually changed
                    // or if the key was missing
                    RaisePropertyChanged(columnName);
                }
            }
        }

        protected bool Set<T>(string propertyName, ref T field, T newValue)
        {
            // Uses the type's default equality, so writing an equal value changes nothing and
            // raises no notification.
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            this.RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// The caller's member name is passed in, so a property setter can call Set(ref field,
        /// value) without naming itself.
        /// </summary>
        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            return this.Set(propertyName, ref field, newValue);
        }
    }
}
