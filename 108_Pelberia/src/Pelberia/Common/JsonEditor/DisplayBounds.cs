/*
 * Edits a UnityEngine.Bounds value as six numeric input fields, center X/Y/Z and extents X/Y/Z,
 * with an optional slider beside each. DoInit gathers fields and sliders into parallel arrays and
 * wires their events. Every submit, deselect or slider update rebuilds the whole Bounds from all
 * six field texts in RecordValueChanged, and passes it to the tracker when it differs from the
 * value captured in SetTracker. SetTracker fills the fields from the tracker's value or hides them
 * when it is null. Slider updates are grouped through _updateCount, so only the first update after
 * a submit is flagged as a new undo entry.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Pelberia.Common.Procedures;
using Pelberia.Common.Undo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BelvoTo.ContentSystem;

#pragma warning disable 0219

namespace Pelberia.Common.JsonEditor
{
    public class DisplayBounds : DisplayChildHolder
    {
        [Header("Display Bounds")]
        [SerializeField] private TMPro.TMP_InputField _valueCenterX;
        [SerializeField] private TMPro.TMP_InputField _valueCenterY;
        [SerializeField] private TMPro.TMP_InputField _valueCenterZ;
        
        [Space]
        [SerializeField] private TMPro.TMP_InputField _valueExtentsX;
        [SerializeField] private TMPro.TMP_InputField _valueExtentsY;
        [SerializeField] private TMPro.TMP_InputField _valueExtentsZ;
 
        [Space]
        [SerializeField] private DisplayNumberValueSlider _valueExtendsSliderX;
        [SerializeField] private DisplayNumberValueSlider _valueExtendsSlidery;
        [SerializeField] private DisplayNumberValueSlider _valueExtendsSliderZ;
        
        [Space]
        [SerializeField] private DisplayNumberValueSlider _valueCenterSliderX;
        [SerializeField] private DisplayNumberValueSlider _valueCenterSlidery;
        [SerializeField] private DisplayNumberValueSlider _valueCenterSliderZ;

        /// <summary>
        /// Indices 0-2 hold the center axes and 3-5 the extents axes in both arrays; SetTracker and
        /// RecordValueChanged rely on this order, and DoInit walks both arrays with one index.
        /// </summary>
        private TMPro.TMP_InputField[] _allFields;
        private DisplayNumberValueSlider[] _allSliders;

        private object _lastSetValue;
        /// <summary>
        /// Number of slider updates since the last submit; zero means the next slider update is
        /// flagged as a new undo entry.
        /// </summary>
        private int _updateCount;

        public override bool IsTypeSupported(System.Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
                return false;
            return (type == typeof(Bounds));
        }

        protected override void DoInit()
        {
            base.DoInit();
            _allFields = new[] { _valueCenterX, _valueCenterY, _valueCenterZ, _valueExtentsX, _valueExtentsY, _valueExtentsZ };
            _allSliders = new[] { _valueCenterSliderX, _valueCenterSlidery, _valueCenterSliderZ, _valueExtendsSliderX, _valueExtendsSlidery, _valueExtendsSliderZ };

            for (int i = 0; i < _allFields.Length; i++)
            {
                TMPro.TMP_InputField field = _allFields[i];
                DisplayNumberValueSlider slider = _allSliders[i];
                // Sliders are optional and a null one is skipped, but every field must be assigned
                // because its listeners are added unconditionally.
                if(slider != null)
                {
                    slider.OnValueUpdateEvent += OnSliderUpdated;
                    slider.OnValueSubmitEvent += OnValueSubmitted;
                }

                // Submit and deselect both commit, so leaving a field by clicking elsewhere
                // applies the typed text just like pressing enter.
                field.onSubmit.AddListener(OnValueSubmitted);
                field.onDeselect.AddListener(OnValueSubmitted);
            }
        }

        private void OnSliderUpdated(float value)
        {
            // The float argument is unused; the value is read back from the field texts. Example:
            // three slider updates in a row pass true, false, false as newUndoEntry.
            RecordValueChanged(_updateCount == 0);
            _updateCount++;
        }

        private void OnValueSubmitted(string value)
        {
            // Resetting the counter ends the current slider group, so the next slider update opens
            // a fresh entry.
            _updateCount = 0;
            RecordValueChanged(true);
        }

        private void OnValueSubmitted(float value)
        {
            _updateCount = 0;
            RecordValueChanged(true);
        }

        private void RecordValueChanged(bool newUndoEntry)
        {
            // Every field is parsed with the invariant culture, so '1.5' parses while '1,5' does
            // not; a null field counts as a failure.
            float[] valueRaw = new float[_allFields.Length];
            int successCount = 0;
            for (int i = 0; i < _allFields.Length; i++)
            {
                float scratch;
                if (_allFields[i] != null &&
                    float.TryParse(_allFields[i].text, NumberStyles.Float, CultureInfo.InvariantCulture, out scratch))
                {
                    valueRaw[i] = scratch;
                    successCount++;
                }
                else
                {
                    Debug.LogError($"DisplayBounds: Could not parse field {i} - {_allFields[i]?.ToString() ?? "NULL"}", this);
                }
            }

            // One failed field aborts the edit: the tracker value is invalidated and a structure
            // layout is requested instead of writing a partial Bounds.
            if (successCount < _allFields.Length)
            {
                Debug.LogError($"DisplayBounds: Failed to parse value type {_tracker.DisplayType}", this);
                _tracker.InvalidateValue();
                _tracker.Window.RequestLayout(JsonWindow.LayoutLevel.Structure);
                return;
            }

            Vector3 center = new Vector3(valueRaw[0], valueRaw[1], valueRaw[2]);
            Vector3 extents = new Vector3(valueRaw[3], valueRaw[4], valueRaw[5]);
            // The fields hold extents, which are half the size, while this constructor takes the
            // full size. Example: an extents field of 1.5 gives size 3, whose extents are 1.5
            // again.
            var newBounds = new Bounds(center, 2 * extents);

            // Writes only when the rebuilt bounds differ from the value captured in SetTracker;
            // the second argument is true for every slider update after the first in a group.
            if (newBounds != (Bounds)_lastSetValue)
                _tracker.RecordAndPerformSetAction(newBounds, !newUndoEntry);
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            _lastSetValue = _tracker.Value;

            // A null value hides all six fields and leaves their texts as they were.
            if (_tracker.Value == null)
            {
                foreach (var field in _allFields)
                    field.gameObject.SetActive(false);
                return;
            }

            if (tracker.DisplayType == typeof(Bounds))
            {
                Bounds val = (Bounds)_tracker.Value;
                Vector3 center = val.center;
                Vector3 extents = val.extents;

                // Writes center axis i to field i and extents axis i to field i+3, the same layout
                // RecordValueChanged reads back.
                for (int i = 0; i < 3; i++)
                {
                    TMPro.TMP_InputField fieldCenter = _allFields[i];
                    fieldCenter.text = center[i].ToString(CultureInfo.InvariantCulture);
                    fieldCenter.gameObject.SetActive(true);

                    TMPro.TMP_InputField fieldExtents = _allFields[i + 3];
                    fieldExtents.text = extents[i].ToString(CultureInfo.InvariantCulture);
                    fieldExtents.gameObject.SetActive(true);
                }

                return;
            }
            // Any DisplayType other than Bounds only logs and leaves the fields untouched.
            Debug.LogError($"DisplayBounds: Unhandled type {_tracker.DisplayType}", this);
        }

        protected override void HighlightHitsInSearchFields(string[] searchWords)
        {
            base.HighlightHitsInSearchFields(searchWords);
            
            foreach (var field in _allFields)
                DoHighlightWords(field, searchWords);
        }

        protected override void ClearHighlights()
        {
            base.ClearHighlights();
            
            foreach (var field in _allFields)
                field.ClearInputFieldOfHighlight();
        }

        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
        {
            base.GetSearchString(player, tracker, ref searchBuilder);

            if (tracker.Value == null)
                return;
            
            Bounds bounds = (Bounds)tracker.Value;
            // Appends the numbers interleaved per axis, center first and then extents, giving ' cx
            // ex cy ey cz ez'.
            for (int i = 0; i < 3; i++)
            {
                searchBuilder.Append(" " + bounds.center[i]);
                searchBuilder.Append(" " + bounds.extents[i]);
            }
        }
    }
}
