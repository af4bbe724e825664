using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using BelvoTo.ContentSystem;
using Pelberia.Common.Procedures;
using Synergy.StateManager;
using BelvoTo.ContentSystem.DataManagement;
using UnityEngine.Events;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.JsonEditor
{
	
	/// <summary>
	/// Displays Vector2, Vector3 and Vector4 values with one input field and an optional
	/// value slider per component.
	/// </summary>
	public class DisplayVector : DisplayBase
	{
		private static Type[] _supportedTypes = new[]
		{
			typeof(Vector2),
			typeof(Vector3),
			typeof(Vector4),
		};

		[SerializeField] 
		private TMP_InputField _valueX = null;
		[SerializeField] 
		private DisplayNumberValueSlider _xValueSlider = null;

		[Space]
		[SerializeField] 
		private TMP_InputField _valueY = null;
		[SerializeField] 
		private DisplayNumberValueSlider _yValueSlider = null;
		
		[Space]
		[SerializeField] 
		private TMP_InputField _valueZ = null;
		[SerializeField] 
		private DisplayNumberValueSlider _zValueSlider = null;
		
		[Space]
		[SerializeField] 
		private TMP_InputField _valueW = null;
		[SerializeField] 
		private DisplayNumberValueSlider _wValueSlider = null;

		private TMP_InputField[] _allFields;
		private DisplayNumberValueSlider[] _allSliders;
		
		private object _lastSetValue;
		private SetActionAggregator _setActionAggregator;
		
		#region core

		public enum VectorType
		{
			Position,
			Rotation,
			Scale,
			AspectRatio,
			Other
		}

		/// <summary>
		/// Makes sure that this class handles only supported types.
		/// </summary>
		public override bool IsTypeSupported(Type type, List<string> parentPrefix)
		{
			if (!base.IsTypeSupported(type, parentPrefix))
			{
				return false;
			}

			return _supportedTypes.Contains(type);
		}
		
		protected override void DoInit()
		{
			base.DoInit();

			_setActionAggregator = new SetActionAggregator();
			
			_allFields = new[] 
			{
				_valueX,
				_valueY,
				_valueZ,
				_valueW
			};
			_allSliders = new[]
			{
				_xValueSlider,
				_yValueSlider,
				_zValueSlider,
				_wValueSlider
			};

			for (int i = 0; i < 4; i++)
			{
				TMP_InputField field = _allFields[i];
				DisplayNumberValueSlider slider = _allSliders[i];
				
				// The index is boxed into a local per loop pass so each lambda keeps its own
				// component number.
				object index = i;

				if (slider != null)
				{
					slider.OnValueUpdateEvent += v => OnAnyValueSliderUpdate(v, (int)index);
					slider.OnValueSubmitEvent += v => OnAnyValueSliderSubmit(v, (int)index);
				}

				// The loop expects all four fields to be assigned; sliders may be missing.
				field.onSubmit.AddListener(s => OnValueSubmitted(index, s));
				field.onDeselect.AddListener(s => OnValueSubmitted(index, s));
			}
		}

		private void OnValueSubmitted(object index, string val, bool rollBackAggregateActions = false)
		{
			// This updates the tracker, regardless of what happens to the inputfields afterwards
			var valObj = GetValueObject((int) index, out bool changed);

			// When nothing changed, the fields are redrawn from the tracker, which throws away
			// unparsed or over-precise text.
			if (!changed && !rollBackAggregateActions)
			{
				Vector4 vec = GetValueAndCount(_tracker, out int count);

				if (count < 1)
				{
					return;
				}

				DisplayVector234(vec, count);
			}
			else
			{
				if (rollBackAggregateActions)
				{
					_setActionAggregator.AggregateSetAction(_tracker, valObj);
					_tracker.RecordAndPerformSetAction(valObj, false);
					_setActionAggregator.RollBackAndPerformAggregatedSetActions();
				}
				else
				{
					_tracker.RecordAndPerformSetAction(valObj, false);
				}
			}
		}
		
		protected override void SetTracker(TypeInstanceTracker tracker)
		{
			base.SetTracker(tracker);
			_lastSetValue = _tracker.Value;

			if (_tracker.Value == null)
			{
				foreach (var field in _allFields)
				{
					field.gameObject.SetActive(false);
				}
				
				return;
			}

			var vec = GetValueAndCount(_tracker, out int count);

			if (count >= 1)
			{
				DisplayVector234(vec, count);
			}

			foreach (DisplayNumberValueSlider valueSlider in _allSliders)
			{
				if (valueSlider != null)
				{ 
					valueSlider.SetupToTracker();
					AdjustValueSliderSensitivity(valueSlider);
				}
			}
		}
		
		#endregion

		#region Setup
		
		private static Vector4 GetValueAndCount(TypeInstanceTracker tracker, out int count)
		{
			if (tracker.DisplayType == typeof(Vector2))
			{
				count = 2;
				return (Vector2) tracker.Value;
			}
			
			if (tracker.DisplayType == typeof(Vector3))
			{
				count = 3;
				return (Vector3) tracker.Value;
			}
			
			if (tracker.DisplayType == typeof(Vector4))
			{
				count = 4;
				return (Vector4) tracker.Value;
			}
			
			count = -1;
			Debug.LogError($"Unhandled type {tracker.DisplayType}");
			return Vector4.zero;
		}

		private void DisplayVector234(Vector4 vec, int count)
		{
			// We dont want crazy high values or huge decimals cluttering the UI for degree rotations.
			// Display rotations with 2 digits decimals, everything else with 5 to reach max precision.
			int precision = GetVectorValueType() == VectorType.Rotation ? 2 : 5;
			for (int i = 0; i < _allFields.Length; i++)
			{
				TMP_InputField field = _allFields[i];

				if (field != null)
				{
					if (i >= count)
					{
						field.gameObject.SetActive(false);
					}
					else
					{
						// Use invariant culture to avoid issues with decimals (using ',' vs '.')
						string valueString = vec[i].ToString(CultureInfo.InvariantCulture);
						valueString = InputLimiter.LimitNumberPrecision(valueString, precision);
						field.SetTextWithoutNotify(valueString);
						
						// Customs routines to ensure good presentation of values.
						field.MoveTextStartSynergy();
						
						field.gameObject.SetActive(true);
					}
				}
			}
		}
		#endregion

		#region search

		protected override void HighlightHitsInSearchFields(string[] searchWords)
		{
			base.HighlightHitsInSearchFields(searchWords);

			foreach (var t in _allFields)
			{
				DoHighlightWords(t, searchWords);
			}
		}

		protected override void ClearHighlights()
		{
			base.ClearHighlights();

			foreach (var t in _allFields)
			{
				SearchUtility.ClearInputFieldOfHighlight(t);
			}
		}

		/// <summary>
		/// Adds each vector component to the search string.
		/// </summary>
		public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
		{
			base.GetSearchString(player, tracker, ref searchBuilder);
			
			if (tracker.Value == null)
			{
				return;
			}
			
			var vec = GetValueAndCount(tracker, out int count);
			
			for (int i = 0; i < count; i++)
			{
				searchBuilder.Append(" " + vec[i]);
			}
		}
		#endregion
		
		#region game object specifics

		private Vector3 EnforceUniformScale(Vector3 vec, int index)
		{
			ProcedurePlayer player = SynergyStateManager.GetSingleton<ProcedureManagerState>().CurrentProcedureViewer.GetProcedurePlayer();

			// Only enforce uniform scaling when the procedure supports this behaviour
			bool doAggregate = ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType
				.EnforceUniformScaling, player);
			
			if (!doAggregate)
			{
				return vec;
			}
			
			float val;
			
			switch (index)
			{
				case 0:
					val = vec.x;
					break;
				case 1:
					val = vec.y;
					break;
				case 2:
					val = vec.z;
					break;
				default:
					val = vec.x;
					break;
			}

			return new Vector3(val, val, val);
		}

		private Vector2 EnforceLargerThanZero(Vector2 value)
		{
			// The camera aspect ratio should never be 0, which is illegal.
			if (value.x < 0.0001f)
			{
				value.x = 0.0001f;
			}
			
			if (value.y < 0.0001f)
			{
				value.y = 0.0001f;
			}

			return value;
		}
		
		#endregion
		
		#region value specific code

		private object GetValueObject(int index, out bool changed)
		{
			changed = false;

			Vector4 vec = Vector4.zero;
			int count = -1;
			
			// custom rounding (determines max displayed or parsed decimal digit)
			VectorType type = GetVectorValueType();
			
			// Position with 5 decimals -> 0.00001 m (100th of a millimeter)
			// Rotation with 2 decimals -> 0.01 degrees
			int precision = type == VectorType.Rotation ? 2 : 5;

			for (int i = 0; i < 4; i++)
			{
				if (_allFields[i] != null)
				{
					var input = InputLimiter.LimitNumberPrecision(_allFields[i].text, precision);
					
					// Use invariant culture to avoid issues with decimals (using ',' vs '.')
					var parsed = float.TryParse(input, 
						NumberStyles.Float | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
						CultureInfo.InvariantCulture, 
						out float val);

					if (parsed)
					{
						vec[i] = val;

						// Count grows only while parsed components are contiguous from x; if y
						// fails to parse, z and w do not count.
						if (count == i - 1)
						{
							count = i;
						}
					}
				}
			}

			// The count test needs x and y (index 1) for Vector2, x to z for Vector3, x to w for
			// Vector4.
			if (_tracker.DisplayType == typeof(Vector2) && count >= 1)
			{
				// Limiting before parsing keeps the stored value at the displayed precision, for
				// example 1.234567 becomes 1.23457, or 1.23 for a rotation.
				Vector2 val = /* This deliberately uses the cast from Vector4 -> Vector2 */ vec;

				if (val != (Vector2)_lastSetValue)
				{
					changed = true;

					// For camera aspect ratios, this value is stored as a vector2
					// and both values have to be larger than 0
					if (GetVectorValueType() == VectorType.AspectRatio)
					{
						val = EnforceLargerThanZero(val);
					}
				} 
				return val;
			}

			if (_tracker.DisplayType == typeof(Vector3) && count >= 2)
			{
				Vector3 val = /* This deliberately uses the cast from Vector4 -> Vector3 */ vec;

				// For the bounds size we might have to make sure that xyz is always the same value (uniform scaling)
				if (val != (Vector3)_lastSetValue)
				{
					changed = true;

					if (type == VectorType.Scale)
					{
						// The edited component decides the uniform value; editing y = 2 on (1, 2,
						// 1) gives (2, 2, 2).
						val = EnforceUniformScale(val, index);
					}
				}
				return val;
			}
			
			if (_tracker.DisplayType == typeof(Vector4) && count >= 3)
			{
				Vector4 val = vec;

				if (val != (Vector4)_lastSetValue)
				{
					changed = true;
				}
				return val;
			}
			
			// Something unexpected happened, attempt to stop changes and rebuild the UI from persistant data
			Debug.Log($"Failed to parse valuetype {_tracker.DisplayType}");
			_tracker.InvalidateValue();
			_tracker.Window.RequestLayout(JsonWindow.LayoutLevel.Structure);
			// The previous value is returned so that callers still record a value of the right
			// type.
			return _lastSetValue;
		}
		#endregion

		#region callbacks
		
		private void OnAnyValueSliderUpdate(float newValue, int index)
		{
			// The slider value itself is unused; the vector is read back from the input fields,
			// which the slider is expected to have updated.
			var valObj = GetValueObject(index, out _);
			
			_setActionAggregator.AggregateSetAction(_tracker, valObj);
			_tracker.RecordAndPerformSetAction(valObj, false);
		}
		
		private void OnAnyValueSliderSubmit(float newValue, int index)
		{
			string val = newValue.ToString(CultureInfo.InvariantCulture);
			OnValueSubmitted(index, val, true);
		}
		
		/// <summary>
		/// We need to know what kind of vector this is so we can tell what to do with the values. But since
		/// legacy data has been stored under many different categories, we cant get this information from the categories of the components, only
		/// the tracker itself.
		/// </summary>
		/// <returns></returns>
		private VectorType GetVectorValueType()
		{
			// Checks run in order, so an id containing both "Position" and "Scale" counts as a
			// position.
			if (_tracker.LocalId.Contains("Position"))
			{
				return VectorType.Position;
			}
			
			if (_tracker.LocalId.Contains("Rotation"))
			{
				return VectorType.Rotation;
			}
			
			if (_tracker.LocalId.Contains("Scale"))
			{
				return VectorType.Scale;
			}

			if (_tracker.LocalId.Contains("OverrideAspectRatio"))
			{
				return VectorType.AspectRatio;
			}
			
			return VectorType.Other;
		}

		private void AdjustValueSliderSensitivity(DisplayNumberValueSlider valueSlider)
		{
			// VectorType.Other keeps whatever sensitivity the slider already has.
			switch (GetVectorValueType())
			{
				case VectorType.Position:
				case VectorType.Scale:
					valueSlider.SetSensitivityFactor(0.25f);
					break;
				case VectorType.Rotation:
					valueSlider.SetSensitivityFactor(1.0f);
					break;
				case VectorType.AspectRatio:
					valueSlider.SetSensitivityFactor(0.1f);
					break;
			}
		}

		protected override void RightClickMenu(PointerEventData eventData, bool drag)
		{
			base.RightClickMenu(eventData, drag);

			_tracker.Window.Manager.OpenContextMenu(eventData, drag, new List<ValueTuple<string, UnityAction>>()
			{
				new ("Reset", ResetValue)
			});
		}

		private void ResetValue()
		{
			Vector4 val = Vector4.zero;
			VectorType type = GetVectorValueType();
			
			// Scale and camera aspect ratio reset to one instead of zero
			if (type == VectorType.Scale || type == VectorType.AspectRatio)
			{
				val = new Vector4(1f, 1f, 1f, 1f);
			}
			
			Debug.Log($"Trying to reset value of {_tracker}");
			foreach (var input in _allFields)
			{
				if (input != null)
				{
					// Every field gets the same value, since reset uses one number for all
					// components.
					input.SetTextWithoutNotify(val[0].ToString(CultureInfo.InvariantCulture));
				}
			}

			// The string argument is not read; OnValueSubmitted reparses all fields, and index 0
			// makes x the source for uniform scale.
			OnValueSubmitted(0, val[0].ToString(CultureInfo.InvariantCulture));
		}
		
		#endregion

	}
}
