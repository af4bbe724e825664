/*
 * Turns a TMP_Dropdown into a command menu. Serialized options carry a key, a label and an icon,
 * and callers attach a click action and an optional enable check per key. RefreshOptions rebuilds
 * the dropdown entries from the options, leaving out those whose enable check returns false. A
 * click is routed back by matching the clicked label to an option, running its action and then
 * raising OnEntryPicked with its key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor {

    


    [Serializable]
    public class PopupMenuDropdownOption {
        public Sprite Image;
        public string DisplayName;
        /// <summary>
        /// Key links an option to its callback. DisplayName is also used to find the option on a
        /// click, so labels need to differ.
        /// </summary>
        public string Key;
    }

    public class PopupMenuDropdown : MonoBehaviour {


        [SerializeField] private List<PopupMenuDropdownOption> _options = new List<PopupMenuDropdownOption>();
        private TMP_Dropdown _dropdown;
        /// <summary>
        /// Maps each key to its click action and its optional enable check.
        /// </summary>
        Dictionary<string, (Action onClick, Func<bool> enable)> _funcDict = new Dictionary<string, (Action, Func<bool>)>();

        public List<PopupMenuDropdownOption> Options {
            get => _options;
            set {
                _options = value;
                RefreshOptions();
            }
        }
        

        private void Awake() {
            _dropdown = GetComponent<TMP_Dropdown>();
            // Finds the Button above the item template's label, including inactive ones, and makes
            // sure it has a PopupMenuDropdownButton.
            var parentButton = _dropdown.itemText.GetComponentInParent<Button>(true);
            if (parentButton.GetComponent<PopupMenuDropdownButton>() == null) {
                parentButton.gameObject.AddComponent<PopupMenuDropdownButton>();
            }
            // Options assigned before Awake are applied here, since RefreshOptions does nothing
            // while _dropdown is null.
            RefreshOptions();
        }

        private void OnEnable() {
            StartCoroutine(UpdateContentHeight());
        }

        public void ClearCallbacks() {
            _funcDict.Clear();
            RefreshOptions();
        }
        public void SetCallback(string key, Action onClicked, Func<bool> enableFunc = null) {
            // An unknown key is only logged, and nothing is stored for it.
            if (GetOptionWithKey(key) == null) {
                Debug.LogError("No menu option named " + key + " found ");
            } else {
                _funcDict[key] = (onClicked, enableFunc);
                RefreshOptions();
            }
        }

        PopupMenuDropdownOption GetOptionWithKey(string key) {
            return _options.FirstOrDefault(o => o.Key == key);
        }

        void RefreshOptions() {
            if (_dropdown == null) {
                return; //not awake yet;
            }
            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            foreach (PopupMenuDropdownOption option in Options) {
                if (_funcDict.TryGetValue(option.Key, out var action)) {
                    // A missing enable check counts as enabled. Checks run only when the list is
                    // rebuilt, so a result can go stale until the next refresh.
                    if (!(action.enable?.Invoke()??true)) {
                        continue;
                    }
                }

                var data = new TMP_Dropdown.OptionData(option.DisplayName, option.Image, Color.white);
                options.Add(data);
            }

            _dropdown.options = options;
            // Resets the value without raising onValueChanged.
            _dropdown.SetValueWithoutNotify(-1);
            _dropdown.RefreshShownValue();
            if (isActiveAndEnabled) {
                StartCoroutine(UpdateContentHeight());
            }
        }

        IEnumerator UpdateContentHeight() {
            // Waits one frame so the opened list exists, then finds it by the object name
            // "Dropdown List" and sets its height to that of its content. It stops quietly if
            // either object is not found.
            yield return null;
            var dropdownListRect = GameObject.Find("Dropdown List")?.GetComponent<RectTransform>();
            if (dropdownListRect == null) {
                yield break;
            }

            var contentRect = dropdownListRect.transform.Find("Content")
                ?.GetComponent<RectTransform>();
            if (contentRect == null) {
                yield break;
            }

            dropdownListRect.sizeDelta = new Vector2(dropdownListRect.sizeDelta.x, contentRect.sizeDelta.y);
        }


        public void ToggleShow() {
            if (_dropdown.IsExpanded) {
                _dropdown.Hide();
            } else {
                _dropdown.Show();
            }
        }
        
        public event Action<string> OnEntryPicked;

        public void OnButtonClicked(TMP_Text myText) {
            string buttonText = myText.text;
            
            // The first option whose DisplayName equals the clicked label is used.
            var opt = _options.FirstOrDefault(o => buttonText == o.DisplayName);
            _dropdown.SetValueWithoutNotify(-1);
            _dropdown.Hide();
            if (opt == null) {
                Debug.Log("No key found to call for button " + buttonText);
                return;
            }

            if (_funcDict.TryGetValue(opt.Key, out (Action action, Func<bool> _) value)) {
                value.action?.Invoke();
            } else {
                Debug.Log("No registered function found for key " + opt.Key);
            }
            // Raised even when no action is registered for the key, but not when no option
            // matches.
            OnEntryPicked?.Invoke(opt.Key);
        }
    }

}
