using UnityEngine;

namespace Synergy.StateManager
{
    /// <summary>
    /// A reactor whose condition is a state value: true while the value reads as the expected
    /// text ("True" for a bool field when none is given).
    /// </summary>
    public abstract class AutoCondition : AutoStateReactor
    {
        [SerializeField]
        private StateValue _value = new StateValue();

        [SerializeField]
        private string _trueWhen;

        public override bool Init(params StateHolderBase[] stateHolders)
        {
            bool alreadyRegistered = base.Init(stateHolders);
            _value.OnValueChanged -= OnValueChanged;
            _value.Init(stateHolders);
            _value.OnValueChanged += OnValueChanged;
            if (!_value.IsValid)
            {
                OnConditionChanged(false, false);
            }
            return alreadyRegistered || !_value.IsValid;
        }

        private void OnValueChanged(bool isValid, string stringValue)
        {
            string expected = string.IsNullOrEmpty(_trueWhen) ? bool.TrueString : _trueWhen;
            OnConditionChanged(isValid, isValid && stringValue == expected);
        }

        protected virtual void OnConditionChanged(bool isValid, bool isTrue)
        {
        }
    }
}
