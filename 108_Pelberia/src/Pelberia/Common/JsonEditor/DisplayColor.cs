/*
 * Edits a Color or Color32 value as four 0-255 integer fields for R, G, B and A, plus a
 * DisplayColorPicker preview button. SetTracker fills the fields from the tracker's value and
 * colors the preview. Typed edits reach OnValueSubmitted, which rebuilds the color from all four
 * fields and records one set action. Picker changes reach OnColorPicked, which rewrites the field
 * texts, records each changed color on the undo stack and also feeds a SetActionAggregator. On a
 * commit call it invokes the aggregator's RollBackAndPerformAggregatedSetActions. SetupCallbacks
 * walks the field array that DoInit builds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Pelberia.Common.Procedures;
using Pelberia.Common.Undo;
using TMPro;
using UnityEngine;
using BelvoTo.ContentSystem;
using TMPro_ExtensionMethods = TMPro.TMPro_ExtensionMethods;

#pragma warning disable 0219

namespace Pelberia.Common.JsonEditor
{
	public class DisplayColor : DisplayBase
	{
		[SerializeField] private TMP_InputField _valueR;
		[SerializeField] private TMP_InputField _valueG;
		[SerializeField] private TMP_InputField _valueB;
		[SerializeField] private TMP_InputField _valueA;
		[SerializeField] private DisplayColorPicker _colorPicker;

		private TMP_InputField[] _allFields;
		private object _lastSetValue;
		/// <summary>
		/// Collects the picker's intermediate colors until a commit call; created once in DoInit.
		/// </summary>
		private SetActionAggregator _setActionAggregator;

		public override bool IsTypeSupported(Type type, List<string> parentPrefix)
		{
			if (!base.IsTypeSupported(type, parentPrefix))
				return false;
			return new[] { typeof(Color), typeof(Color32) }.Contains(type);
		}

		protected override void DoInit()
		{
			base.DoInit();
			_setActionAggregator = new SetActionAggregator();
			_allFields = new[] { _valueR, _valueG, _valueB, _valueA };
    }

    protected override void SetupCallbacks()
		{
			base.SetupCallbacks();
			for (int i = 0; i < _allFields.Length; i++)
			{
				var field = _allFields[i];
				// Boxes a copy of the loop index per field so each lambda captures its own value
				// rather than the shared loop variable.
				object index = i;

				field.onSubmit.AddListener(s => OnValueSubmitted(index, s));
				field.onDeselect.AddListener(s => OnValueSubmitted(index, s));
			}
			
			// Picker selections made during editing never commit; only a visibility change with
			// visible false does.
			_colorPicker.OnColorSelected.AddListener(color => OnColorPicked(color, false));
			_colorPicker.OnVisibleChanged += OnPickerVisibilityChanged;

		}

		/// <summary>
		/// A visible value of false commits the current color. A value of true first runs DoSelect
		/// and then applies the color without committing.
		/// </summary>
		private void OnPickerVisibilityChanged(bool visible, Color currentColor)
		{
			if (visible) DoSelect(false, null);
			OnColorPicked(currentColor, !visible);
		}

		protected override void SetTracker(TypeInstanceTracker tracker)
		{
			base.SetTracker(tracker);

			_lastSetValue = _tracker.Value;

			if (_tracker.Value == null)
			{
				foreach (var field in _allFields)
					field.gameObject.SetActive(false);

				_colorPicker.SetPreviewButtonVisible(false);
				return;
			}

			if (tracker.DisplayType == typeof(Color))
			{
				Color val = (Color)_tracker.Value;
				for (int i = 0; i < _allFields.Length; i++)
				{
					TMP_InputField field = _allFields[i];
					// Color channels are 0..1 floats scaled to 0..255 and rounded with
					// Mathf.RoundToInt, which rounds halves to even. Example: 0.5 gives 127.5 and
					// shows 128.
					int scratch = Mathf.RoundToInt(val[i] * 255);
					field.text = scratch.ToString(CultureInfo.InvariantCulture);
					field.gameObject.SetActive(true);
				}

				_colorPicker.SetPreviewButtonVisible(true);
				_colorPicker.SetPreviewButtonColor(val);

				return;
			}
			if (tracker.DisplayType == typeof(Color32))
			{
				Color32 val = (Color32)_tracker.Value;
				for (int i = 0; i < _allFields.Length; i++)
				{
					TMP_InputField field = _allFields[i];
					// Color32 channels are already bytes and are shown unscaled.
					field.text = val[i].ToString(CultureInfo.InvariantCulture);
					field.gameObject.SetActive(true);
				}

				_colorPicker.SetPreviewButtonVisible(true);
				_colorPicker.SetPreviewButtonColor(val);
				return;
			}

			Debug.LogError($"DisplayColor: Unhandled type {_tracker.DisplayType}", this);
		}

		/// <summary>
		/// Rebuilds the color from all four fields, whichever one was submitted.
		/// </summary>
		private void OnValueSubmitted(object index, string val)
		{
			int[] valueRaw = new int[_allFields.Length];
			int successCount = 0;
			for (int i = 0; i < _allFields.Length; i++)
			{
				int scratch;
				if (_allFields[i] != null &&
				    int.TryParse(_allFields[i].text, NumberStyles.Integer, CultureInfo.InvariantCulture, out scratch))
				{
					// Out-of-range entries are clamped instead of rejected: '300' becomes 255 and
					// '-5' becomes 0.
					scratch = Mathf.Clamp(scratch, 0, 255);

					valueRaw[i] = scratch;
					successCount++;
				}
				else
				{
					Debug.LogError($"DisplayColor: Could not parse field {i} - {_allFields[i]?.ToString() ?? "NULL"}", this);
				}
			}

			// One unparsable field aborts the edit: the tracker value is invalidated, a structure
			// layout is requested and nothing is written.
			if (successCount < _allFields.Length)
			{
				Debug.LogError($"DisplayColor: Failed to parse value type {_tracker.DisplayType}", this);
				_tracker.InvalidateValue();
				_tracker.Window.RequestLayout(JsonWindow.LayoutLevel.Structure);
				return;
			}

			if (_tracker.DisplayType == typeof(Color))
			{
				// Converts back to 0..1 floats; for example 128 gives about 0.502.
				Color newValue = new Color(valueRaw[0] / 255f, valueRaw[1] / 255f, valueRaw[2] / 255f, valueRaw[3] / 255f);
				// Compared with the value captured in SetTracker; a match records nothing and
				// leaves the preview as it is.
				if (!newValue.Compare((Color)_lastSetValue))
				{
					_tracker.RecordAndPerformSetAction(newValue);
					_colorPicker.SetPreviewButtonColor(newValue);
				}
			}
			else if (_tracker.DisplayType == typeof(Color32))
			{
				Color32 newValue = new Color32((byte)valueRaw[0], (byte)valueRaw[1], (byte)valueRaw[2], (byte)valueRaw[3]);
				if (!newValue.Compare((Color32)_lastSetValue))
				{
					_tracker.RecordAndPerformSetAction(newValue);
					_colorPicker.SetPreviewButtonColor(newValue);
				}
			}
			
		}

		/// <summary>
		/// Called for each picker selection and each visibility change; commitColor is true only
		/// when the picker reports it is no longer visible.
		/// </summary>
		private void OnColorPicked(Color newColor, bool commitColor)
		{
			//update the text - local only doesn't change last history value
			for (int i = 0; i < _allFields.Length; i++)
				_allFields[i].text = Mathf.RoundToInt(newColor[i] * 255f).ToString(CultureInfo.InvariantCulture);

			//make a record for the group set action 
			ActionRecord setActionRecord = null;
			if (_tracker.DisplayType == typeof(Color))
			{
				// A null last value always counts as a change. Each change is added to the
				// aggregator and also recorded right away on the window's undo stack below.
				if (_lastSetValue == null || !newColor.Compare((Color)_lastSetValue))
				{
					_setActionAggregator.AggregateSetAction(_tracker, newColor);
					setActionRecord = new SetActionRecord(_tracker, newColor);

				}
			}
			else if (_tracker.DisplayType == typeof(Color32))
			{
				// Implicit conversion to Color32 before comparing, so the comparison is made in
				// byte form.
				Color32 newColor32 = newColor;
				if (_lastSetValue == null || !newColor32.Compare((Color32)_lastSetValue))
				{
					_setActionAggregator.AggregateSetAction(_tracker, newColor32);
					setActionRecord = new SetActionRecord(_tracker, newColor32);

				}
			}
			
			//set the color
			if (setActionRecord != null && setActionRecord.Valid)
				_tracker.Window.UndoStack.RecordAndPerformAction(setActionRecord);
			
			
			//revert or finalize 
			if (commitColor) _setActionAggregator.RollBackAndPerformAggregatedSetActions();
		}

		protected override void HighlightHitsInSearchFields(string[] searchWords)
		{
			base.HighlightHitsInSearchFields(searchWords);
			foreach (var field in _allFields)
				DoHighlightWords(field,searchWords);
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

			Color val;

			if (tracker.DisplayType == typeof(Color))
				val = (Color)tracker.Value;
			else if (tracker.DisplayType == typeof(Color32))
				val = (Color32)tracker.Value;
			else
			{
				Debug.LogError("Unknown color type "+tracker.Value.GetType());
				return;
			}
			// Both types are searched as 0-255 integers. Color32 is converted to Color and scaled
			// back, so a byte of 200 appends ' 200'.
			searchBuilder.Append(" " + Mathf.RoundToInt(val.r * 255).ToString(CultureInfo.InvariantCulture));
			searchBuilder.Append(" " + Mathf.RoundToInt(val.g * 255).ToString(CultureInfo.InvariantCulture));
			searchBuilder.Append(" " + Mathf.RoundToInt(val.b * 255).ToString(CultureInfo.InvariantCulture));
			searchBuilder.Append(" " + Mathf.RoundToInt(val.a * 255).ToString(CultureInfo.InvariantCulture));
		}
	}
}
