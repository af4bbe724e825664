using System;
using UnityEngine;

namespace Synergy.StateManager
{
    /// <summary>
    /// A state field named in the scene, bound at Init to the first of the given state holders
    /// that has a field of that name; reports the field's value as text on each change.
    /// </summary>
    [Serializable]
    public class StateValue
    {
        [SerializeField]
        private string _fieldName;

        private StateFieldBase _field;

        private Action<bool, string> _onValueChanged;

        /// <summary>
        /// Called with whether the value is bound and holds a value, and the value as text; a
        /// handler added to a bound value is called at once with the current value.
        /// </summary>
        public event Action<bool, string> OnValueChanged
        {
            add
            {
                _onValueChanged += value;
                if (_field != null && _field.Valid)
                {
                    value?.Invoke(true, _field.ValueAsString);
                }
            }
            remove => _onValueChanged -= value;
        }

        public bool IsValid => _field != null;

        public StateValue()
        {
        }

        public StateValue(string fieldName)
        {
            _fieldName = fieldName;
        }

        public void Init(params StateHolderBase[] stateHolders)
        {
            SynergyStateManager.ClearAllSubscriptions(this);
            _field = null;
            foreach (var holder in stateHolders)
            {
                _field = holder?.GetField(_fieldName);
                if (_field != null)
                {
                    break;
                }
            }
            if (_field == null)
            {
                Debug.LogWarning($"[StateValue] No state field named {_fieldName}");
                return;
            }
            SynergyStateManager.Subscribe(this, Changed, _field);
        }

        private void Changed()
        {
            _onValueChanged?.Invoke(_field != null && _field.Valid, _field?.ValueAsString);
        }
    }
}
