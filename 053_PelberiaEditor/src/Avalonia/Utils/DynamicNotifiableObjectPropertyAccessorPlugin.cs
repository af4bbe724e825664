/*
 * Lets Avalonia bindings read and write the named members of a DynamicNotifiableObject through its
 * string indexer. Match accepts a path only when the object lists that name among its dynamic
 * member names, and Start then builds an Accessor that holds the object by weak reference. On
 * subscribe, the accessor publishes the current value and then listens to PropertyChanged through
 * a weak subscription. It publishes again when its own member changes or when all members are
 * reported changed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Avalonia.Data;
using Avalonia.Data.Core.Plugins;
using Avalonia.Utilities;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Avalonia.Utils
{
    public class DynamicNotifiableObjectPropertyAccessorPlugin : IPropertyAccessorPlugin
    {
        public bool Match(object obj, string propertyName)
        {
            // Only names listed at the moment of matching are accepted, so a member the object
            // adds later is not matched by this check.
            return obj is DynamicNotifiableObject dynamicNotifiableObject &&
                   dynamicNotifiableObject.GetDynamicMemberNames().Contains(propertyName);
        }

        public IPropertyAccessor Start(WeakReference<object?> reference, string propertyName)
        {
            return new Accessor(reference, propertyName);
        }

        private class Accessor : PropertyAccessorBase, IWeakEventSubscriber<PropertyChangedEventArgs>
        {
            private readonly WeakReference<object?> _reference;
            private readonly string _property;
            private bool _eventRaised;

            public Accessor(
                WeakReference<object?> reference,
                string property)
            {
                _reference = reference;
                _property = property;
            }

            public override Type? PropertyType { get; }
            public override object? Value => this.GetTarget()?[_property];

            public override bool SetValue(object? value, BindingPriority priority)
            {
                var target = GetTarget();
                if (target != null)
                {
                    target[_property] = value;
                }

                // Returns true even when the target has been collected and no value was written.
                return true;
            }

            private DynamicNotifiableObject? GetTarget()
            {
                object o = null;
                if (_reference.TryGetTarget(out o))
                {
                    return o as DynamicNotifiableObject;
                }

                return null;
            }

            void IWeakEventSubscriber<PropertyChangedEventArgs>.OnEvent(
                object sender,
                WeakEvent ev,
                PropertyChangedEventArgs e)
            {
                // A null or empty PropertyName is the INotifyPropertyChanged signal that every
                // property changed, so the value is sent again in that case too.
                if (e.PropertyName == _property || string.IsNullOrEmpty(e.PropertyName))
                {
                    _eventRaised = true;
                    SendCurrentValue();
                }
            }

            protected override void SubscribeCore()
            {
                // The current value is published first, so the binding has a value before any
                // change event arrives.
                SendCurrentValue();
                SubscribeToChanges();
            }

            protected override void UnsubscribeCore()
            {
                // If the target has already been collected, there is no object to unsubscribe from
                // and nothing is done.
                if (GetTarget() is INotifyPropertyChanged inpc)
                    WeakEvents.ThreadSafePropertyChanged.Unsubscribe(inpc, this);
            }

            private void SendCurrentValue()
            {
                try
                {
                    // Any exception from the indexer or from PublishValue is swallowed, and
                    // nothing is published for that update.
                    var value = this.Value;
                    this.PublishValue(value);
                }
                catch
                {
                    // Nasty but it's better than crashing.
                }
            }

            private void SubscribeToChanges()
            {
                if (GetTarget() is INotifyPropertyChanged inpc)
                {
                    WeakEvents.ThreadSafePropertyChanged.Subscribe(inpc, this);
                }
            }
        }
    }
}
