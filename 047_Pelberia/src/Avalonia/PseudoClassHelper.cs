/*
 * Ties style pseudo-classes to property values. Each registration watches one property's Changed
 * stream and sets or clears a named pseudo-class on instances of the target type, according to a
 * condition. Registrations are also kept in a static dictionary keyed by the target type, so
 * InitPseudoClasses can apply them to a new instance whose property values were set before it was
 * constructed. The key is the exact generic type argument, so InitPseudoClasses<T> only replays
 * registrations made with that same T.
 */
using Avalonia.Controls;
using Avalonia.Reactive;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Avalonia
{
    public static class PseudoClassHelper
    {
        private static Dictionary<Type, List<PseudoClassPropertyData>> _registered = new Dictionary<Type, List<PseudoClassPropertyData>>();

        private class PseudoClassPropertyData
        {
            public AvaloniaProperty property;
            public Func<object, bool> condition;
            public string name;
            public Func<AvaloniaObject, IPseudoClasses> classes;

            public void Update(AvaloniaObject sender)
            {
                // Reads the current value, so the pseudo-class is set without waiting for a change
                // event.
                this.Update<object>(sender, sender.GetValue(this.property));
            }

            public void Update<T>(AvaloniaObject sender, T value)
            {
                this.classes(sender).Set(this.name, this.condition(value!));
            }
        }

        public static void PseudoClass<TTarget>(AvaloniaProperty<bool> property, string value, Func<TTarget, IPseudoClasses> classes) where TTarget : Control
        {
            PseudoClassHelper.PseudoClass<TTarget, bool>(property, v => v, value, classes);
        }

        /// <summary>
        /// Registers new pseudo class for avalonia control
        /// <code>
        /// PseudoClassHelper.PseudoClass<Control, string>(Control.TagProperty, t => t == "A", ":Tag_A");
        /// </code>
        /// </summary>
        public static void PseudoClass<TTarget, TValue>(AvaloniaProperty<TValue> property, Func<TValue, bool> condition, string value, Func<TTarget, IPseudoClasses> classes) where TTarget : Control
        {
            if (!_registered.TryGetValue(typeof(TTarget), out var registered))
            {
                _registered[typeof(TTarget)] = registered = new List<PseudoClassPropertyData>();
            }

            // The lambdas cast back from object, so one list can hold registrations with different
            // value and target types. Example: for Tag with the condition t => t == "A" and the
            // name ":Tag_A", a Tag of "A" sets the class and any other value clears it.
            var data = new PseudoClassPropertyData
            {
                property = property,
                condition = v => condition((TValue)v),
                name = value,
                classes = v => classes((TTarget)v)
            };

            registered.Add(data);

            // This runs for every change on any TTarget instance; changes that carry no new value
            // are skipped. Registering the same pair twice adds a second entry and a second
            // subscription.
            property.Changed
                .Where(e => e.Sender is TTarget && e.NewValue.HasValue)
                .Subscribe(e => data.Update(e.Sender, e.NewValue.Value));
        }

        /// <summary>
        /// When new instance of TTarget is created, we want to update classes immediatelly
        /// because property value can be already set before instantiating object of type TTarget.
        /// </summary>
        public static void InitPseudoClasses<TTarget>(TTarget target) where TTarget : Control
        {
            if (_registered.TryGetValue(typeof(TTarget), out var registered))
            {
                foreach (PseudoClassPropertyData data in registered)
                {
                    data.Update(target);
                }
            }
        }
    }
}
