using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.DataManagement;
using Pelberia.Common.Procedures;

namespace Pelberia.Common.JsonEditor
{
	/// <summary>
	/// This class handles all primitives and strings
	/// </summary>
	public class DisplaySimpleLine : DisplayBase
	{
		// All types this class knows should show up in the search
		// can be added to this list. Easy way to keep backwards compatibility intact.
		private static Type[] _supportedTypes = new[]
		{
			typeof(byte),
			typeof(sbyte),
			typeof(short),
			typeof(ushort),
			typeof(int),
			typeof(uint),
			typeof(long),
			typeof(ulong),
			typeof(bool),
			typeof(float),
			typeof(double),
			typeof(string)
		};

		[SerializeField] 
		protected TMP_InputField _valueInput = null;

		[SerializeField]
		private DisplayNumberValueSlider _valueSlider = null;

		[Space]
		[SerializeField] 
		protected TMP_Text _readonlyDisplay = null;

		[SerializeField]
		private protected bool _autoSelectField = false;

		private int _updateCount;

		private string _lastValue;

	    /// <summary>
	    /// The last known value of the tracked item, stored here to save casting between tracker setting and notifications
	    /// </summary>
	    protected string LastSetValue
	    {
            get => _lastValue;
            set => _lastValue = value;
	    }

	    private SetActionAggregator _setActionAggregator;

		private bool _hasRange;

		private float _minValue;
		private float _maxValue;

		private TMP_InputField _originalInputField;

		private MethodInfo _toStringMethod;

		#region LifeCycle

		private void OnEnable()
		{
			if (_valueSlider != null)
			{
				_valueSlider.OnValueUpdateEvent += OnValueSliderUpdate;
				_valueSlider.OnValueSubmitEvent += OnValueSliderSubmit;
			}
		}

		protected override void OnDisable()
		{
			if (_valueSlider != null)
			{
				_valueSlider.OnValueUpdateEvent -= OnValueSliderUpdate;
				_valueSlider.OnValueSubmitEvent -= OnValueSliderSubmit;
			}

			base.OnDisable();
		}

		#endregion

		#region Setup

		protected override void DoInit()
		{
			base.DoInit();

			_setActionAggregator = new SetActionAggregator();
		}

		public virtual bool PresentWhenCollapsed()
		{
			return false;
		}

		protected virtual void ReplaceInputField(TMP_InputField newInputField)
		{
			// Detaching first takes the listeners off the current field before it is replaced, so
			// the old field no longer submits into this row.
			RemoveFromExternalReferences();
			_valueInput = newInputField;
			SetupExternalReferences();
		}

		public override void RemoveFromExternalReferences()
		{
			if (_originalInputField == null)
			{
				_originalInputField = _valueInput;
			}

			if (_valueInput != null)
			{
				_valueInput.onEndEdit.RemoveListener(OnValueSubmitted);
				_valueInput.onDeselect.RemoveListener(OnValueSubmitted);
			}

			_valueInput = _originalInputField;
			
			base.RemoveFromExternalReferences();
		}

		public override void SetupExternalReferences()
		{
			base.SetupExternalReferences();

			if (_valueInput != null)
			{
				// Removing before adding keeps exactly one listener when setup runs more than once
				// on the same field.
				_valueInput.onEndEdit.RemoveListener(OnValueSubmitted);
				_valueInput.onEndEdit.AddListener(OnValueSubmitted);

				_valueInput.onDeselect.RemoveListener(OnValueSubmitted);
				_valueInput.onDeselect.AddListener(OnValueSubmitted);
			}
		}

		public override bool IsTypeSupported(Type type, List<string> parentPrefix)
		{
			if (!base.IsTypeSupported(type, parentPrefix))
			{
				return false;
			}

			if (!_supportedTypes.Contains(type))
			{
				return false;
			}
			return true;
		}

		#endregion

		#region General events

		protected override void OnDestroy()
		{
			base.OnDestroy();
			RemoveFromExternalReferences();
		}

		protected virtual void OnValueSubmitted(string newValue)
		{
			OnValueSubmitted(newValue, false);
		}

		private async void OnValueSubmitted(string newValue, bool rollBackAggregateActions)
		{
			if (_tracker == null)
			{
				return;
			}

			// Remove extra backslashes that we escaped to show in the UI
			newValue = InputLimiter.UnescapeBackslashes(newValue);
			
			// Clamping values that are impossible for primitives with predefined ranges
			if (_hasRange && InputLimiter.GetFloat(newValue, out float floatVal))
			{
				floatVal = Mathf.Clamp(floatVal, _minValue, _maxValue);
				newValue = InputLimiter.FloatToPrecision(floatVal, 5);
			}

			// Apply the rules for what the input field can contain
			newValue = InputLimiter.LimitValueString(_tracker.DisplayType, newValue, _tracker.CustomAttributes.Precision);
			Debug.Log($"OnValueSubmitted got {newValue} instance {GetInstanceID()}");

			// Comparing the limited text with the last value keeps repeated submits (end edit
			// followed by deselect) from recording a second undo step.
			if (newValue == LastSetValue)
			{
				Debug.Log("Same as old");

				// When we have aggregating data, the aggregator rolls back all changes and re-applies the data from this method.
				// If the value input is null, this field is not responsible for displaying the data and value aggregation is not required.
				if (!rollBackAggregateActions)
				{
					// When the value updates, the input value is reverted due to limiting.
					// We need to set the text to the limited value, but without
					// notifying to avoid sending unnecessary updates
					_valueInput?.SetTextWithoutNotify(InputLimiter.EscapeAllBackslashes(newValue));
				}
				
				return;
			}

			Debug.Log($"DisplaySimpleLine Changing val from {LastSetValue ?? "NULL" } to {newValue ?? "NULL" }");
				
			// The last value is updated before parsing, so a failed parse still leaves this text
			// as the last value.
			LastSetValue = newValue;
			
			var valueObject = GetValueObject(LastSetValue);

			if (valueObject == null)
			{
				return;
			}

			// A slider drag recorded many intermediate steps; rolling them back and re-applying
			// leaves one undoable change for the whole drag.
			if (rollBackAggregateActions)
			{
				_setActionAggregator.AggregateSetAction(_tracker, valueObject);
				
				// Important to not perform post actions immediately, since these apply constraints that might mess with
				// an ongoing aggregation of changes. Instead, they are always run once the undo manager has had some time
				// to store the initial state of a fresh interaction (e.g. dragging with sliders).
				_tracker.RecordAndPerformSetAction (valueObject, false);
				
				// This triggers the last recorded items, which we want 
				_setActionAggregator.RollBackAndPerformAggregatedSetActions();
			} 
			else
			{
				_tracker.RecordAndPerformSetAction(valueObject, false);
			}
			
			// Deferred post actions run only after the set action is recorded, so constraints
			// apply to the final value.
			await _tracker.Window.Manager.Undo.ApplyAccumulatedAsyncPostActions();
		}
		
		protected override void SetTracker(TypeInstanceTracker tracker)
		{
			base.SetTracker(tracker);
			
			// If there was a placeholder attribute, need to implement it here.
			// Other editors should figure it out on their own already.
			if (_valueInput != null)
			{
				string placeHolderText = tracker.CustomAttributes.InputPlaceHolderText;
				
				if (placeHolderText != null)
				{
					_valueInput.placeholder.GetComponent<TMP_Text>().text = placeHolderText;
				}
			}

			_hasRange = tracker.CustomAttributes.HasRange;

			if (_hasRange)
			{
				_minValue = tracker.CustomAttributes.RangeMin;
				_maxValue = tracker.CustomAttributes.RangeMax;
			}
			
			// toString method can be used to get an invariant culture (use . as decimal and no digit separators)
			_toStringMethod = _tracker.DisplayType.GetMethod("ToString", 0, BindingFlags.Public | 
				BindingFlags.Instance, null, CallingConventions.HasThis, new []
					{typeof(IFormatProvider)}, null);
			
			LastSetValue = GetValueFromTracker();
			SetupValueDisplay(LastSetValue);
			
			if (_valueSlider != null)
			{ 
				_valueSlider.SetupToTracker();
			}
		}
		
		protected string GetValueFromTracker(TypeInstanceTracker tracker = null)
		{
			if (tracker == null)
			{
				tracker = _tracker;
			}

			if (tracker != null && tracker.Value != null)
			{
				// Use invariant culture if the method is available
				string valueStr = null;

				MethodInfo toStringMethod = tracker == _tracker ? _toStringMethod : tracker.DisplayType.GetMethod("ToString", 0, BindingFlags.Public | 
					BindingFlags.Instance, null, CallingConventions.HasThis, new []
						{typeof(IFormatProvider)}, null);

				if (toStringMethod != null)
				{
					valueStr = (string)toStringMethod.Invoke(tracker.Value, new object[] {CultureInfo.InvariantCulture});
				}
				else
				{
					valueStr = tracker.Value.ToString();
				}

				valueStr = InputLimiter.LimitValueString(tracker.DisplayType, valueStr, tracker.CustomAttributes.Precision);
				
				return valueStr;
			}

			return null;
		}

		protected virtual string ProcessDisplayText(string text, TypeInstanceTracker tracker = null)
		{
			if (tracker == null)
			{
				tracker = _tracker;
			}

			if (tracker == null)
			{
				return text;
			}

			// Decorate all readonly values
			if (tracker.CustomAttributes.ReadOnly && _readonlyDisplay != null && text != null)
			{
				return CustomReadOnlyAttribute.GetFormattedString(text, tracker.CustomAttributes.ReadOnlyFormat);
			}

			
			return text;
		}
		#endregion
		

		#region HandleValueUpdates

		protected virtual void SetupValueDisplay(string text)
		{
			// In the event that this is a readonly value, we want to present the
			// value in a general readonly field regardless of if the input field
			// is capable of displaying this value or not.
			text = ProcessDisplayText(text, null);

			if (_tracker.CustomAttributes.ReadOnly)
			{
				if (_readonlyDisplay != null)
				{
					_readonlyDisplay.text = text;
					_readonlyDisplay.gameObject.SetActive(true);

					if (_valueInput != null)
					{
						_valueInput.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				if (_valueInput != null)
				{
					// A focused field is not overwritten, so an update from the tracker cannot
					// replace text the user is typing.
					if (!_valueInput.isFocused)
					{
						_valueInput.SetTextWithoutNotify(InputLimiter.EscapeAllBackslashes(text));
					}
					
					// A nullable value hides its field while it is null, unless the tracker hides
					// the null option.
					_valueInput.gameObject.SetActive(!_nullable || _tracker.HideNullOption || _tracker.Value != null);
				}

				if (_readonlyDisplay != null)
				{
					_readonlyDisplay.gameObject.SetActive(false);
				}
			}
		}

		public override void QuickUpdate()
		{
			base.QuickUpdate();
			
			LastSetValue = GetValueFromTracker();
			SetupValueDisplay(LastSetValue);

			FreshSelect(_valueInput);
		}

		protected void FreshSelect(TMP_InputField input)
		{
			if (!_autoSelectField)
			{
				return;
			}
			
			// in the event that the value input is null -> this field belongs in the readonly category
			if (input == null)
			{
				return;
			}

			JsonEditorManager manager = _tracker.Window?.Manager;
			
			// only set if fresh selection is null
			// lets us know if this has been opened recently
			if (!_tracker.FreshSelection)
			{
				return;
			}
			// These steps need to happen regardless of what happens below
			// since this input is going to be focussed now/eventually
			_tracker.FreshSelection = false;
			
			// manager selection must match this object, we dont want to steal focus
			// from objects that are displayed or focussed at the same time
			if ((manager?.FreshSelectBlocked ?? true)
				|| !(_tracker.Window?.Manager.CurrentlySelectedItem == _tracker))
			{
				return;
			}

			input.Select();
		}
		#endregion
		
		#region ToggleEvents

		protected override void RefreshToggleState()
		{
			base.RefreshToggleState();
			
			if (!_tracker.CustomAttributes.ReadOnly)
			{
				_valueInput?.gameObject.SetActive(!_nullable || _tracker.HideNullOption || _tracker.Value != null);

				if (_nullToggle != null)
				{
					_nullToggle.interactable = true;
				}
			}
			else
			{
				if (_nullToggle != null)
				{
					_nullToggle.interactable = false;
				}
			}
		}
		#endregion

		#region Search

		protected override void HighlightHitsInSearchFields(string[] searchWords)
		{
			base.HighlightHitsInSearchFields(searchWords);
			DoHighlightWords(_valueInput, searchWords);
		}

		protected override void ClearHighlights()
		{
			base.ClearHighlights();
			ClearHighlightWords(_valueInput);
		}

		public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
		{
			base.GetSearchString(player, tracker, ref searchBuilder);

			if (tracker.Value == null)
			{
				return;
			}

			string valStr = GetValueFromTracker(tracker);
			valStr = ProcessDisplayText(valStr, tracker);

			if (valStr != null)
			{
				searchBuilder.Append(" " + valStr);
			}
		}
		#endregion
		private object GetValueObject(string valueString)
		{
			// Special handling for string, since the type does not have a parse method
			if (_tracker.ValueType == typeof(string))
			{
				return valueString;
			}
			
			// A method on the input type that allows us to get the value from a string
			// Be careful when using string to class types, this is quite brittle.
			MethodInfo parseMethod = _tracker.DisplayType.GetMethod("Parse", 0, BindingFlags.Static | BindingFlags.Public, null, CallingConventions.Standard, new Type[] {typeof(string), typeof(IFormatProvider)}, null);
			object newObjVal = null;
			object[] args = {valueString, CultureInfo.InvariantCulture};
			
			if (parseMethod == null)
			{
				parseMethod = _tracker.DisplayType.GetMethod("Parse", 0, BindingFlags.Static | BindingFlags.Public, null, CallingConventions.Standard, new Type[] {typeof(string)}, null);
				args = new object[] { valueString };
			}

			if (parseMethod != null)
			{
				try
				{
					newObjVal = parseMethod.Invoke(null, args);
				}
				catch (Exception e)
				{
					Debug.LogError($"Failed to parse {valueString} as a {_tracker.DisplayType.Name}");
					Debug.LogException(e);
					// A failed parse invalidates the value and requests a structure relayout so
					// the row is rebuilt from stored data; null tells the caller to stop.
					_tracker.InvalidateValue();
					_tracker.Window.RequestLayout(JsonWindow.LayoutLevel.Structure);
					return null;
				}

				return newObjVal;
			}

			Debug.LogError($" No parse method found in type {_tracker.DisplayType.Name}");
			return null;
		}

		#region callbacks

		private void OnValueSliderUpdate(float newValue)
		{
			if (_tracker.ValueType == typeof(string))
			{
				return;
			}

			string valueString = newValue.ToString(CultureInfo.InvariantCulture);
			valueString = InputLimiter.LimitValueString(_tracker.DisplayType, valueString, _tracker.CustomAttributes.Precision);

			object valueObject = GetValueObject(valueString);

			if (valueObject != null)
			{
				// This is false on the first update of a drag and true afterwards; it resets to 0
				// on submit.
				bool isFirstValueUpdate = _updateCount > 0;
				
				_setActionAggregator.AggregateSetAction(_tracker, valueObject);
				
				_tracker.RecordAndPerformSetAction(valueObject, isFirstValueUpdate);
				_updateCount++;
			}
			else
			{
				Debug.LogError("DisplaySimpleLine.OnValueSliderUpdate: New value object is NULL", this);
			}
		}

		private void OnValueSliderSubmit(float newValue)
		{
			if (_tracker.ValueType == typeof(string))
			{
				return;
			}

			// Resetting here makes the next drag start a fresh aggregation.
			_updateCount = 0;

			string valueString = InputLimiter.FloatToPrecision(newValue, _tracker.CustomAttributes.Precision);
			OnValueSubmitted(valueString, true);
		}

		#endregion
	}
}
