/*
 * Shows a state value as the text of a TMP_Text on the same GameObject and clears the text
 * whenever the value reports as invalid.
 */
using Synergy.StateManager;
using TMPro;
using UnityEngine;

namespace Pelberia.Common.UI
{
    public class SetTextToStateValue : AutoStateReactor
    {
        [SerializeField]
        private StateValue _value = new StateValue();
        
        private TMP_Text _text;
        private TMP_Text Text {
            get {
                // Looked up on first use and then cached.
                if (_text == null) {
                    _text = GetComponent<TMP_Text>();
                }
                return _text;
            }
        }

        public override bool Init(params StateHolderBase[] stateHolders) {
            bool alreadyRegistered = base.Init(stateHolders);
            _value.Init(stateHolders);
            _value.OnValueChanged += OnValueChanged;
            // Returns true if the base init returned true or if the value is not valid after init.
            return alreadyRegistered || !_value.IsValid;
        }

        private void OnValueChanged(bool isValid, string stringValue) {
            if (isValid) {
                Text.text = stringValue;
            } else {
                Text.text = null;
            }
        }
    }
}
