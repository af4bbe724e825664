/*
 * Shows a show-more/show-less button pair that toggles whether the parent tracker's advanced
 * entries are expanded. It accepts only the marker type DummyAdvancedToggleClass, so the element
 * appears just where that marker is placed. A button press writes the parent's ShowAdvanced state,
 * invalidates cached heights up the chain and asks the window for a structural relayout.
 * QuickUpdate keeps the buttons in step when the state is changed elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor
{
    public class AdvancedToggle : DisplayBase
    {
        public class DummyAdvancedToggleClass
        {
        }

        [SerializeField] private Button _showMoreButton, _showLessButton;

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            return type == typeof(DummyAdvancedToggleClass);
        }

        protected override void DoInit()
        {
            base.DoInit();

            _showMoreButton.onClick.AddListener(OnShowMoreButtonPressed);
            _showLessButton.onClick.AddListener(OnShowLessButtonPressed);
        }

        protected override void OnDestroy()
        {
            _showMoreButton.onClick.RemoveListener(OnShowMoreButtonPressed);
            _showLessButton.onClick.RemoveListener(OnShowLessButtonPressed);

            base.OnDestroy();
        }

        public override void QuickUpdate()
        {
            base.QuickUpdate();
            RefreshButtonState();
        }

        private bool RefreshButtonState()
        {
            // Any state other than Collapsed counts as expanded, which means show-less is visible
            // and show-more is hidden.
            bool expanded = _tracker.Parent.ShowAdvanced != TypeInstanceTracker.ExpansionState.Collapsed;

            // True when either button disagrees with the state. For example, expanded while
            // show-less is still inactive gives a change.
            bool change = expanded != _showLessButton.gameObject.activeSelf ||
                          expanded == _showMoreButton.gameObject.activeSelf;

            if (change)
            {
                _showMoreButton.gameObject.SetActive(!expanded);
                _showLessButton.gameObject.SetActive(expanded);
            }

            return change;
        }

        private void OnShowMoreButtonPressed()
        {
            _tracker.Parent.ShowAdvanced = TypeInstanceTracker.ExpansionState.Expanded;
            _tracker.Parent.InvalidateHeightForThisAndParents();

            // Relayout is requested only if the buttons actually flipped, so pressing while
            // already in that state costs nothing.
            if (RefreshButtonState())
            {
                _tracker.Window.RequestLayout(JsonWindow.LayoutLevel.Structure);
            }
        }

        private void OnShowLessButtonPressed()
        {
            _tracker.Parent.ShowAdvanced = TypeInstanceTracker.ExpansionState.Collapsed;
            _tracker.Parent.InvalidateHeightForThisAndParents();

            if (RefreshButtonState())
            {
                _tracker.Window.RequestLayout(JsonWindow.LayoutLevel.Structure);
            }
        }
    }
}
