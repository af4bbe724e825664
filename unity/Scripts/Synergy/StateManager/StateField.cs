using System;
using System.Collections.Generic;

namespace Synergy.StateManager
{
    /// <summary>
    /// One observable value of a state holder. Scripts subscribe to fields through
    /// SynergyStateManager.Subscribe; a change of the value calls the subscribers.
    /// </summary>
    public abstract class StateFieldBase
    {
        /// <summary>
        /// Name used in the state manager's log; null for fields nobody needs to trace.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// True once the field holds a value: given to the constructor or set since.
        /// </summary>
        public bool Valid { get; protected set; }

        internal readonly List<SynergyStateManager.Subscription> Subscriptions = new List<SynergyStateManager.Subscription>();

        /// <summary>
        /// The value as text, for bindings that show it (StateValue).
        /// </summary>
        public abstract string ValueAsString { get; }

        public void Subscribe<TOwner>(TOwner owner, Action callback) where TOwner : class
        {
            SynergyStateManager.Subscribe(owner, callback, this);
        }

        /// <summary>
        /// Calls the subscribers of this field, at once or, inside CallbackAsOne, once when the
        /// outermost batch ends.
        /// </summary>
        protected void NotifyChanged()
        {
            SynergyStateManager.FieldChanged(this);
        }
    }

    public class StateField<T> : StateFieldBase
    {
        private T _value;

        /// <summary>
        /// A field without a starting value is not Valid until the first Set.
        /// </summary>
        public StateField()
        {
        }

        public StateField(T value, string name = null)
        {
            _value = value;
            Name = name;
            Valid = true;
        }

        public T Value => _value;

        public override string ValueAsString => Valid ? _value?.ToString() : null;

        /// <summary>
        /// Stores the value and calls the subscribers when it differs from the current one. With
        /// forceCallback the subscribers are called even for the same value (a repeated error, a
        /// menu opened again).
        /// </summary>
        public void Set(T value, bool forceCallback = false)
        {
            bool changed = !Valid || !EqualityComparer<T>.Default.Equals(_value, value);
            _value = value;
            Valid = true;
            if (changed || forceCallback)
            {
                if (Name != null)
                {
                    UnityEngine.Debug.Log($"[State] {Name} = {ValueAsString ?? "null"}");
                }
                NotifyChanged();
            }
        }

        public static implicit operator T(StateField<T> field) => field == null ? default : field._value;

        public override string ToString() => ValueAsString ?? "";
    }
}
