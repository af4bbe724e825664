/*
 * Generic base for dropdown editors, where T is the type of the source items and D the type of the
 * stored value. It is offered only for fields whose type is exactly D. Subclasses implement
 * RefreshOptions and call DoRefreshOptions, which copies the tracker value into _lastSetValue,
 * builds options that carry their D values, and selects the matching one without raising events. A
 * user's choice flows from OnValueChanged to DoSelect and then SetValue, which records the change
 * through the tracker. Options are also rebuilt whenever LocalizedLoader.FileDictionaryChanged
 * fires, from SetTracker until OnDestroy. The file also holds the image-file dropdown.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using TMPro;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public abstract class DisplayGenericDropdown<T, D> : DisplayBase
    {
        [SerializeField]
        protected TMP_Dropdown _dropdown;

        /// <summary>
        /// Copy of the tracker value taken at the last DoRefreshOptions call. It is the target for
        /// preselection, and subclasses use it for lookups.
        /// </summary>
        protected D _lastSetValue;

        protected abstract void RefreshOptions();

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }

            return type == typeof(D);
        }

        /// <summary>
        /// An option that carries its D value next to its text, so a selection maps back to a value
        /// without parsing text. The blank option is plain OptionData instead.
        /// </summary>
        class OptionDataExt : TMP_Dropdown.OptionData
        {
            public D Value { get; }

            public OptionDataExt(string text, D value) : base(text)
            {
                Value = value;
            }
        }

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            _dropdown.onValueChanged.AddListener(OnValueChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _dropdown.onValueChanged.RemoveListener(OnValueChanged);
            LocalizedLoader.FileDictionaryChanged -= RefreshOptions;
        }

        private void OnValueChanged(int arg0)
        {
            D currentSelection = GetCurrentDropdownValue();
            DoSelect(false);
            SetValue(currentSelection);
        }

        /// <summary>
        /// The blank option is not an OptionDataExt, so choosing it gives default(D), for example
        /// null when D is string.
        /// </summary>
        protected D GetCurrentDropdownValue()
        {
            int index = _dropdown.value;
            if (!(_dropdown.options[index] is OptionDataExt optionDataExt))
            {
                return default;
            }

            return optionDataExt.Value;
        }

        protected virtual void SetValue(D value)
        {
            _tracker.RecordAndPerformSetAction(value);
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            // Removing the handler before adding it keeps a single handler when SetTracker runs
            // more than once.
            LocalizedLoader.FileDictionaryChanged -= RefreshOptions;
            base.SetTracker(tracker);
            LocalizedLoader.FileDictionaryChanged += RefreshOptions;
            RefreshOptions();
            // When the field is nullable and holds null, the dropdown is hidden.
            _dropdown.gameObject.SetActive(!_nullable || _tracker.Value != null);
        }

        protected void DoRefreshOptions(List<T>           contentList, Func<T, string> displayFunc, Func<T, D> valueFunc, Func<D, D, bool> compareFunc = null,
                                        bool                  alwaysIncludeBlank                                            = false, string defaultDisplay = "")
        {
            _lastSetValue = (D)_tracker.Value;

            List<TMP_Dropdown.OptionData> dropdownOptions = new List<TMP_Dropdown.OptionData>();
            Dictionary<string, int> duplicateList = new Dictionary<string, int>();
            foreach (var content in contentList)
            {
                string displayString = displayFunc(content);
                // Empty or whitespace-only text is replaced by defaultDisplay, which is "" unless
                // set.
                if (string.IsNullOrWhiteSpace(displayString))
                {
                    displayString = defaultDisplay;
                }

                // make sure not to have identical keys
                int duplicateCount = 0;
                string key = displayString;
                while (duplicateList.ContainsKey(key))
                {
                    duplicateCount++;
                    key = displayString + $"({duplicateCount})";
                }

                duplicateList[key] = duplicateCount;

                D value = valueFunc == null ? default : valueFunc(content);
                dropdownOptions.Add(new OptionDataExt(key, value));
            }

            // A null last value skips the search. Otherwise compareFunc is used when given, and
            // Equals when it is not.
            int newIndex = _lastSetValue == null
                               ? -1
                               : dropdownOptions.FindIndex(optionData => optionData is OptionDataExt optionDataExt &&
                                                                         (compareFunc?.Invoke(optionDataExt.Value, _lastSetValue) ??
                                                                          optionDataExt.Value.Equals(_lastSetValue)));

            // A blank option goes first when nothing matched, or always when asked for; a match
            // found earlier then moves down by one. For example, a match at 2 with
            // alwaysIncludeBlank selects index 3.
            if (newIndex < 0 || alwaysIncludeBlank)
            {
                // add a blank option for setting to null
                dropdownOptions.Insert(0, new TMP_Dropdown.OptionData(""));
                if (newIndex < 0)
                {
                    newIndex = 0;
                }
                else
                {
                    newIndex++;
                }
            }

            _dropdown.options = dropdownOptions;
            // Setting the value without notification keeps a rebuild from running OnValueChanged
            // and recording a set action.
            _dropdown.SetValueWithoutNotify(newIndex);
        }

        protected override void RefreshToggleState()
        {
            base.RefreshToggleState();
            _dropdown.gameObject.SetActive(!_nullable || _tracker.Value != null);
        }

        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref System.Text.StringBuilder searchBuilder)
        {
            base.GetSearchString(player, tracker, ref searchBuilder);
            if (tracker.Value == null)
            {
                return;
            }
            searchBuilder.Append(" " + tracker.Value?.ToString());
        }
    }

    public class DisplayImageFileDropdown : DisplayGenericDropdown<ImageContentConfiguration, string>
    {
        public const string OriginalDisplayString = "[Original]";
        protected override void SetValue(string value)
        {
            _tracker.RecordAndPerformSetAction(string.IsNullOrEmpty(value) ? null : value);
        }

        protected override void RefreshOptions()
        {
            // A made-up first entry labelled [Original], whose UID uses the file-class prefix.
            ImageContentConfiguration originalChoice = new ImageContentConfiguration();
            originalChoice.FileName = OriginalDisplayString;
            originalChoice.UID = ProcedureIDSet.GetPrefix(IDClass.F_File) + ":Original";
            // The procedure's image list is copied, so inserting the [Original] entry leaves the
            // procedure's own list unchanged.
            List<ImageContentConfiguration> images = new List<ImageContentConfiguration>(_tracker.Window.Manager.GetComponent<ProcedureEditor>().ManagerState
                                                                                             .CurrentProcedureViewer.GetProcedure().Images);
            images.Insert(0, originalChoice);
            DoRefreshOptions(images, image => image.FileName, image => ProcedureIDSet.RemovePrefix(image.UID));
        }
    }
}
