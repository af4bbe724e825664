/*
 * Drives a text search box that forwards each edit of its input field to every subscribed
 * SearchHandler. Opening a search, from the toggle button or by focusing the field, shows the
 * panel, restores the previous term and pushes it to the handlers. Ending a search hides the
 * panel, clears the field without notifying and calls EndSearch on each handler. Handlers get
 * AllowFreshSelection(false) while a term is typed, and AllowFreshSelection(true) again on submit,
 * clear or disable. Listeners are attached in OnEnable and detached in OnDisable, so events arrive
 * only while the component is enabled.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor {
    public class JsonSearchField : MonoBehaviour {
        /// <summary>
        /// Subscribers are kept in registration order, and Subscribe keeps the list free of
        /// duplicates.
        /// </summary>
        private List<SearchHandler> _searchHandlers = new List<SearchHandler>();

        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private Button _onOffButton;
        [SerializeField] private GameObject _searchPanel;
        [SerializeField] private Button _clearButton;
        [SerializeField] private Button _closeButton;
        private bool _searchActive;
        /// <summary>
        /// Holds the term last seen by OnSearchTermChanged. EndSearch keeps it, so the next
        /// StartSearch puts it back into the field, while ClearSearchResults sets it to null.
        /// </summary>
        private string _lastSearchText;

        public bool SearchActive => _searchActive;

        public void Init() {
            ClearSearchResults();
        }

        private void OnEnable() {
            _inputField.onSelect.AddListener(InputSelected);
            _inputField.onValueChanged.AddListener(OnSearchTermChanged);
            _inputField.onSubmit.AddListener(OnSearchSubmitted);
            // The buttons are optional, so the ?. skips any left unassigned; the input field
            // itself is required here.
            _clearButton?.onClick.AddListener(OnClearClick);
            _onOffButton?.onClick.AddListener(OnOffClick);
            _closeButton?.onClick.AddListener(CloseClick);

            // The clear button starts hidden, and the panel is shown only if search was active
            // before the component was disabled.
            SetIcons(false);
            _searchPanel?.gameObject.SetActive(_searchActive);
        }

        private void OnOffClick() {
            if (_searchActive) {
                EndSearch();
            } else {
                StartSearch();
            }
        }

        private void CloseClick() {
            ClearSearchResults();
        }

        public void StartSearch() {
            _searchActive = true;
            _searchPanel.gameObject.SetActive(true);
            DoSelectField();

            // Re-sends the current text so handlers filter right away instead of waiting for the
            // next edit.
            OnSearchTermChanged(_inputField.text);
        }

        public void EndSearch() {

            _searchActive = false;
            _searchPanel.gameObject.SetActive(false);
            // Drops focus only if the search field holds it, so any other selected control keeps
            // its selection.
            if (EventSystem.current.currentSelectedGameObject == _inputField.gameObject) {
                EventSystem.current.SetSelectedGameObject(null);
            }
            // SetTextWithoutNotify skips OnSearchTermChanged, so _lastSearchText survives for the
            // next StartSearch.
            _inputField.SetTextWithoutNotify("");
            foreach (SearchHandler handler in _searchHandlers) {
                handler.EndSearch();
            }
        }

        private void OnDisable() {
            foreach (SearchHandler searchHandler in _searchHandlers) {
                searchHandler.AllowFreshSelection(true);
            }

            _inputField.onSelect.RemoveListener(InputSelected);
            _inputField.onValueChanged.RemoveListener(OnSearchTermChanged);
            _inputField.onSubmit.RemoveListener(OnSearchSubmitted);
            _clearButton?.onClick.RemoveListener(OnClearClick);
            _onOffButton?.onClick.RemoveListener(OnOffClick);
            _closeButton?.onClick.RemoveListener(CloseClick);
        }

        private void InputSelected(string arg0) {
            if (!_searchActive) {
                StartSearch();
            }
        }

        public void Subscribe(SearchHandler handler) {
            // Adding the same handler a second time is ignored; each new handler gets this field
            // as its back-reference.
            if (!_searchHandlers.Contains(handler)) {
                _searchHandlers.Add(handler);
                handler.SetSearchField(this);
            }
        }

        public void Unsubscribe(SearchHandler handler) {
            _searchHandlers.Remove(handler);
        }

        public void ClearSearchResults() {
            SetIcons(false);
            // Assigning text goes through the notifying path, unlike SetTextWithoutNotify, so
            // handlers can receive the empty term before _lastSearchText is nulled.
            _inputField.text = "";
            _lastSearchText = null;
            foreach (SearchHandler searchHandler in _searchHandlers) {
                searchHandler.AllowFreshSelection(true);
            }
        }

        private void SetIcons(bool searching) {
            _clearButton?.gameObject.SetActive(searching);
        }

        private void DoSelectField() {
            foreach (SearchHandler searchHandler in _searchHandlers) {
                searchHandler.AllowFreshSelection(false);
            }

            if (_inputField != null) {
                // The text is restored without notifying; StartSearch pushes it to the handlers
                // right after this returns.
                _inputField.SetTextWithoutNotify(_lastSearchText);
                _inputField.OnSelect(new PointerEventData(EventSystem.current));
                // SelectAll is looked up by reflection with both public and non-public flags; if
                // no such method exists, the ?. skips the call.
                _inputField.GetType().GetMethod("SelectAll", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(_inputField, null);
            }
        }

        private void OnDestroy() {
            // Iterates over a copy because Unsubscribe removes entries from _searchHandlers, and
            // changing a List during foreach throws.
            foreach (SearchHandler handler in new List<SearchHandler>(_searchHandlers)) {
                Unsubscribe(handler);
            }
        }

        private void OnSearchTermChanged(string searchTerm) {
            Debug.Log("OnSearchTermChanged: " + searchTerm);
            _lastSearchText = searchTerm;

            foreach (SearchHandler searchHandler in _searchHandlers) {
                searchHandler.AllowFreshSelection(false);
                searchHandler.UpdateSearchTerm(_lastSearchText, true);
            }
            // Whitespace-only text such as two spaces counts as empty and hides the clear button.
            var hasText = !string.IsNullOrWhiteSpace(_lastSearchText);
            _clearButton?.gameObject.SetActive(hasText);

        }

        private void OnSearchSubmitted(string searchTerm) {
            // The submitted term is not used; submitting only lets handlers take fresh selections
            // again.
            foreach (SearchHandler searchHandler in _searchHandlers) {
                searchHandler.AllowFreshSelection(true);
            }
        }

        private void OnClearClick() {
            Debug.Log("OnClearClick");
            ClearSearchResults();
        }
    }
}
