/*
 * Foldable display for List<T> values with controls to append new elements. When the element type
 * is abstract, PopulateDropdown fills a dropdown with the concrete subclasses and
 * NewElementSelected inserts one of the chosen type; otherwise a plain add button inserts an
 * element of the element type. Each insert goes through an InsertActionRecord on the window's undo
 * stack, so it can be undone. The add controls are hidden while the list is null, and with
 * _hidePlusOnSearch also while a search is active, which also shortens the initial expanded
 * height.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Common.Procedures;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayFoldableList : DisplayChildHolder
    {
        [SerializeField]
        protected Button _addNewElementButton;
        [SerializeField]
        protected TMP_Dropdown _chooseNewElementDropdown;
        /// <summary>
        /// When true, dropdown entry 0 is an empty placeholder, so option indices run one ahead of
        /// _subclasses indices.
        /// </summary>
        [SerializeField]
        protected bool _useEmptyDefault = true;
        [SerializeField]
        private bool _hidePlusOnSearch;
        /// <summary>
        /// Subtracted from the initial expanded height while a search is active, when the add
        /// control is hidden.
        /// </summary>
        [SerializeField]
        private float _heightReductionOnSearch;

        private Type _childType;
        private Type[] _subclasses;
        /// <summary>
        /// True when the dropdown rather than the button is the add control; QuickUpdate shows or
        /// hides whichever one is in use.
        /// </summary>
        private bool _dropDownMode;

        protected Type[] Subclasses => _subclasses;

        public override bool IsList => true;

        protected override void TriggerSetOfNewValue()
        {
            base.TriggerSetOfNewValue();
            // Only a real list is expanded; a null list stays folded.
            if (_tracker.Value != null)
            {
                ChangeExpand(true, false);
            }
        }

        public override float GetInitialExpandedHeight(TypeInstanceTracker tracker)
        {
            float initialHeight = base.GetInitialExpandedHeight(tracker);
            if (_hidePlusOnSearch && tracker.Window.Search.ReadyToSearch)
            {
                initialHeight -= _heightReductionOnSearch;
            }

            return initialHeight;
        }

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return true;
            }
            // One-dimensional arrays are rejected with an error asking for List<T>; every other
            // type falls through to false.
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Debug.LogError(
                    "We no longer support arrays in the procedure builder. Declare your types as List<T> instead");
                return false;
            }

            return false;
        }

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            if (_addNewElementButton != null)
            {
                _addNewElementButton.onClick.AddListener(NewElementClicked);
            }

            if (_chooseNewElementDropdown != null)
            {
                // The dropdown event takes a void callback, so an async lambda awaits
                // NewElementSelected inside it.
                _chooseNewElementDropdown.onValueChanged.AddListener(async (index) => { await NewElementSelected(index); });
            }
        }

        protected virtual async Task NewElementSelected(int element)
        {
            Debug.Log("DisplayFoldableList NewElementSelected " + element + " val " + _chooseNewElementDropdown.value +
                      " use empty " + _useEmptyDefault);
            int val = _chooseNewElementDropdown.value;
            // Choosing entry 0 with the empty default does nothing; for example, option 3 with the
            // empty default maps to _subclasses[2].
            if (val > 0 || !_useEmptyDefault)
            {
                if (_useEmptyDefault)
                {
                    val--;
                }

                Type type = _subclasses[val];
                InsertActionRecord action = new InsertActionRecord(_tracker, type, null);
                if (action.Valid)
                {
                    _tracker.Window.UndoStack.RecordAndPerformAction(action);
                }
                // Resetting to -1 without notify leaves no choice shown, so picking the same type
                // again still counts as a change.
                _chooseNewElementDropdown.SetValueWithoutNotify(-1);
            }
        }

        protected override void RefreshToggleState()
        {
            base.RefreshToggleState();

            // HidePlusButton only hides the button here; a false value does not show it again.
            if (_addNewElementButton != null && _tracker.HidePlusButton)
            {
                _addNewElementButton.gameObject.SetActive(false);
            }
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            if (_tracker.Value == null)
            {
                // A null list is shown collapsed.
                ChangeExpand(false, true);
            }
            
            // Now setup the add element button
            _dropDownMode = false;
            // PopulateDropdown returns true only for abstract element types, so concrete element
            // types use the add button.
            if (_chooseNewElementDropdown != null && PopulateDropdown(_chooseNewElementDropdown))
            {
                // special mode for enums and things where we can't actually pick the type we create
                _dropDownMode = true;
                
                // The custom label and tooltip go on the Button component of the dropdown's target
                // graphic.
                Button button = _chooseNewElementDropdown.targetGraphic.GetComponent<Button>();
                UpdateButtonWithLabels(_tracker, button);

                _chooseNewElementDropdown?.gameObject.SetActive(_tracker.Value != null);
                _addNewElementButton?.gameObject.SetActive(false);
            }
            else
            {
                _chooseNewElementDropdown?.gameObject.SetActive(false);
                if (_addNewElementButton != null)
                {
                    _addNewElementButton.gameObject.SetActive(tracker.Value != null);
                    UpdateButtonWithLabels(_tracker, _addNewElementButton);
                }
            }
        }

        public override void QuickUpdate()
        {
            base.QuickUpdate();

            if (_hidePlusOnSearch)
            {
                // Read on each quick update because the search state can change while the display
                // is shown.
                bool isSearching = _tracker.Window.Search.ReadyToSearch;
                if (_dropDownMode)
                {
                    _chooseNewElementDropdown?.gameObject.SetActive(!isSearching && _tracker.Value != null);
                }
                else
                {
                    _addNewElementButton?.gameObject.SetActive(!isSearching && _tracker.Value != null && !_tracker.HidePlusButton);
                }
            }
        }

        private void UpdateButtonWithLabels(TypeInstanceTracker tracker, Button button)
        {
            // Only child display objects should have the custom labels with 'Add' or 'Link' prefix
            if (_tracker?.Parent?.DisplayType != null && button != null && tracker.CustomAttributes.ChildAddLabel != null)
            {
                TMP_Text buttonText = button.GetComponentInChildren<TMP_Text>();
                if (buttonText != null)
                {
                    buttonText.text = tracker.CustomAttributes.ChildAddLabel;
                }
                BelvoTo.Synergy.Shared.SynergyTooltipTrigger tooltipTrigger = button.GetComponentInChildren<BelvoTo.Synergy.Shared.SynergyTooltipTrigger>();
                if (tooltipTrigger != null)
                {
                    tooltipTrigger.SetTooltip(tracker.CustomAttributes.ChildAddTooltip);
                }
            }
        }

        protected virtual bool PopulateDropdown(TMP_Dropdown chooseNewElementDropdown)
        {
            _childType = _tracker.TypeInfo.ChildType;
            if (_childType.IsAbstract)
            {
                // need to sort out the type
                var (subclasses, options) = DropdownOptionsCache.GetOptionDataList(_childType, _useEmptyDefault);
                // NewElementSelected relies on these options and _subclasses lining up, shifted by
                // one when the empty default is used.
                _subclasses = subclasses;
                chooseNewElementDropdown.options = options;
                // Starts on the empty entry, or on no selection (-1) when there is none.
                chooseNewElementDropdown.SetValueWithoutNotify(_useEmptyDefault ? 0 : -1);
                return true;
            }
            return false;
        }

        protected virtual void NewElementClicked()
        {
            // add an extra slot to the end
            if (_tracker.Value != null)
            {
                InsertActionRecord action = new InsertActionRecord(_tracker, _tracker.TypeInfo.ChildType, null);
                // An invalid record is dropped without touching the undo stack.
                if (action.Valid)
                {
                    _tracker.Window.UndoStack.RecordAndPerformAction(action);
                }
            }
        }
    }
}
