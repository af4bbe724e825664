/*
 * Lets the user place the current procedure by typing or sliding position and rotation values, or
 * by dragging a transform gizmo. It records every move on the editor's undo stack and tracks
 * whether the placement differs from the last saved one. DoInit captures the viewer root transform
 * as both the object being moved and the saved baseline, wires the inputs, and fills the fields;
 * Update relies on that transform having been set. Each frame Update installs the gizmo context
 * when the panel becomes selected and compares the transform with the baseline. It publishes the
 * resulting dirty flag on ProcedurePosChangedInPB, which also drives the save button's colour.
 * Saving through the confirmation popup, or another component clearing that flag, moves the
 * baseline to the current placement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Common.CVI;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.Synergy.Shared;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Edit mode panel for procedure placement during edit mode.
    /// Also contains a control for saving a target space
    /// </summary>
    public class DisplayProcedurePlacementMode : DisplayBase
    {
        [Header("Move Procedure")]
        [SerializeField] TMP_InputField _posX;
        [SerializeField] TMP_InputField _posY;
        [SerializeField] TMP_InputField _posZ;
        [Space]
        [SerializeField] TMP_InputField _rotX;
        [SerializeField] TMP_InputField _rotY;
        [SerializeField] TMP_InputField _rotZ;
        [Space]
        [SerializeField] DisplayNumberValueSlider _posSliderX;
        [SerializeField] DisplayNumberValueSlider _posSliderY;
        [SerializeField] DisplayNumberValueSlider _posSliderZ;
        [Space]
        [SerializeField] DisplayNumberValueSlider _rotSliderX;
        [SerializeField] DisplayNumberValueSlider _rotSlidery;
        [SerializeField] DisplayNumberValueSlider _rotSliderZ;
        [Header("Save Procedure")]
        [SerializeField]
        Button _saveToSpaceButton;

        /// <summary>
        /// Index 0, 1 and 2 of each array are the x, y and z axes, so SetFields and
        /// MoveProcedureFromFields can read and write Vector3 components by the same index.
        /// </summary>
        TMP_InputField[] _posFields, _rotFields;
        DisplayNumberValueSlider[] _posSliders, _rotSliders;

        int _updateCount = 0;
        /// <summary>
        /// Last observed selection state; DoSelect runs only on the change from unselected to
        /// selected, not on every frame while selected.
        /// </summary>
        bool _selectedOverride;
        /// <summary>
        /// -1 means no move has been recorded yet; the "&gt; 0" check in MoveProcedureAction treats
        /// that as having no earlier action to merge with.
        /// </summary>
        float _lastTrackerUpdateTime = -1;
        /// <summary>
        /// Cached dirty flag; it is republished to the shared state only when it flips, not every
        /// frame.
        /// </summary>
        bool _posChanged;
        Transform _procedureTransform;
        StylableButton _buttonStyle;
        /// <summary>
        /// Baseline of the last saved placement; the position, rotation and floor offset are all
        /// compared against it to decide whether there are unsaved changes.
        /// </summary>
        Vector3 _newestSavedPos = Vector3.zero;
        Quaternion _newestSavedRot = Quaternion.identity;
        float _newestFloorOffset;
        /// <summary>
        /// Position tolerance is a world-space distance; rotation tolerance is in degrees, because
        /// Quaternion.Angle returns degrees.
        /// </summary>
        const float PositionTolerance = 0.1f;
        const float RotationTolerance = 0.1f;
        const float FloorOffsetTolerance = 0.001f;
        ProcedureEditor _procedureEditor;
        ProcedureManagerState _procedureManagerState;

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            _saveToSpaceButton.onClick.AddListener(OnSaveSpace);
            _buttonStyle = _saveToSpaceButton.gameObject.GetComponent<StylableButton>();
            _procedureEditor = CommonSetupScript.StaticReference.ProcedureEditor;
            _procedureManagerState = _procedureEditor.ManagerState;
            // Another component can change ProcedurePosChangedInPB; OnExternalSavePosChange reacts
            // when that flag is cleared so the baseline here follows the save.
            SynergyStateManager.Subscribe<DisplayProcedurePlacementMode>(this, OnExternalSavePosChange, _procedureManagerState.ProcedurePosChangedInPB);
        }

        protected override void DoInit()
        {
            base.DoInit();
            ProcedureManagerState procedureManagerState = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            ProcedureViewer viewer = procedureManagerState.CurrentProcedureViewer;
            // This root transform is what the fields edit, what the gizmo targets, and what is
            // compared against the saved baseline.
            _procedureTransform = viewer.GetViewerRootTransform();

            _posChanged = false;
            // Starting the baseline at the current placement means the panel opens in the clean
            // state.
            _newestSavedPos = _procedureTransform.position;
            _newestSavedRot = _procedureTransform.rotation;
            _newestFloorOffset = MonoSingleton<ContentSpaceManager>.Instance.ActiveContentSpace.FloorOffset;

            _posFields = new[] {_posX, _posY, _posZ};
            _posSliders = new[] {_posSliderX, _posSliderY, _posSliderZ};
            _rotFields = new[] {_rotX, _rotY, _rotZ};
            _rotSliders = new[] {_rotSliderX, _rotSlidery, _rotSliderZ};

            for (int i = 0; i < _posFields.Length; ++i)
            {
                TMP_InputField field = _posFields[i];
                DisplayNumberValueSlider slider = _posSliders[i];

                // Every slider update or submit and every field submit or deselect re-reads all
                // six fields; unchanged values return early in MoveProcedureFromFields, so leaving
                // an unedited field adds no undo entry.
                slider.OnValueUpdateEvent += f => MoveProcedureFromFields();
                slider.OnValueSubmitEvent += f => MoveProcedureFromFields();
                field.onSubmit.AddListener(_ => MoveProcedureFromFields());
                field.onDeselect.AddListener(_ => MoveProcedureFromFields());
            }

            for (int i = 0; i < _rotFields.Length; ++i)
            {
                TMP_InputField field = _rotFields[i];
                DisplayNumberValueSlider slider = _rotSliders[i];

                slider.OnValueUpdateEvent += f => MoveProcedureFromFields();
                slider.OnValueSubmitEvent += f => MoveProcedureFromFields();
                field.onSubmit.AddListener(_ => MoveProcedureFromFields());
                field.onDeselect.AddListener(_ => MoveProcedureFromFields());
            }

            // Shows the transform's current values so the fields start in step with the procedure.
            SetFields();
        }

        void MoveProcedureFromFields()
        {
            // Parsing uses the invariant culture, so "1.5" reads the same under any system locale;
            // empty or unparseable text becomes 0, so clearing the Y field and submitting moves
            // the procedure to y = 0.
            Vector3 pos = new Vector3(
                float.TryParse(_posFields[0].text, NumberStyles.Float, CultureInfo.InvariantCulture, out float posX) ? posX : 0,
                float.TryParse(_posFields[1].text, NumberStyles.Float, CultureInfo.InvariantCulture, out float posY) ? posY : 0,
                float.TryParse(_posFields[2].text, NumberStyles.Float, CultureInfo.InvariantCulture, out float posZ) ? posZ : 0);

            // The rotation fields hold Euler angles in degrees, converted here to a quaternion.
            Quaternion rot = Quaternion.Euler(new Vector3(
                float.TryParse(_rotFields[0].text, NumberStyles.Float, CultureInfo.InvariantCulture, out float rotX) ? rotX : 0,
                float.TryParse(_rotFields[1].text, NumberStyles.Float, CultureInfo.InvariantCulture, out float rotY) ? rotY : 0,
                float.TryParse(_rotFields[2].text, NumberStyles.Float, CultureInfo.InvariantCulture, out float rotZ) ? rotZ : 0));

            // Unity's == on Vector3 and Quaternion is an approximate comparison, so values that
            // round-trip through the formatted text still count as unchanged.
            if (pos == _procedureTransform.position && rot == _procedureTransform.rotation)
            {
                return;
            }

            MoveProcedureAction(pos, rot);
        }

        void MoveProcedureAction(Vector3 position, Quaternion rotation)
        {
            // SetFields is handed to the record as a callback alongside the target pose.
            SetProcedurePositionRecord spRecord = new SetProcedurePositionRecord(_tracker, true, position, rotation, Vector3.zero, SetFields);

            // An invalid record is logged, and nothing is recorded or moved.
            if (!spRecord.Valid)
            {
                Debug.LogError("Could not move procedure");
                return;
            }
            
            // In case the action is being repeated (because player is holding a button, scrolling a slider, or dragging a gizmo),
            // we'll want to combine that with the last action to avoid making it harder to find other actions on the in 
            // the undo stack. 0.5 Seconds was used arbitrarily, and can be adjusted.
            bool shouldUpdate = _lastTrackerUpdateTime > 0 && (Time.time - _lastTrackerUpdateTime < 0.5f);
            // The timestamp is stored after shouldUpdate is computed, so the check always compares
            // against the previous move. For example, moves at 10.0 s and 10.3 s merge into one
            // entry, and a move at 10.9 s starts a new one because 0.6 s ≥ 0.5 s. Continuous
            // dragging keeps resetting the window and keeps merging.
            _lastTrackerUpdateTime = Time.time;

            // The second argument is true when this move falls within the merge window from the
            // previous one.
            _tracker.Window.UndoStack.RecordAndPerformAction(spRecord, shouldUpdate);

            // Rewrites the fields from the transform as it stands after the action, which
            // normalises what the user typed.
            SetFields();
        }

        void SetFields()
        {
            for (int i = 0; i < _posFields.Length; ++i)
            {
                // Up to five decimals with no trailing zeros: a position of 2 shows as "2" and
                // 1.25 as "1.25".
                _posFields[i].text = _procedureTransform.position[i].ToString("0.#####", CultureInfo.InvariantCulture);
            }

            for (int i = 0; i < _rotFields.Length; ++i)
            {
                // eulerAngles uses Unity's 0 to 360 range, so a rotation entered as -90 is shown
                // afterwards as 270.
                _rotFields[i].text = _procedureTransform.eulerAngles[i].ToString("0.##", CultureInfo.InvariantCulture);
            }
        }

        void Update()
        {
            if (IsSelected() != _selectedOverride)
            {
                _selectedOverride = IsSelected();
                if (_selectedOverride)
                {
                    // The task is started and not awaited, so Update continues in the same frame.
                    _ = DoSelect();
                }
            }

            // Runs every frame so moves from any source, including undo, redo or floor offset
            // changes, update the dirty state and button colour.
            CalculatePosChanges();
            UpdateButtonColor();
        }

        void CalculatePosChanges()
        {
            // Each of the three booleans is true when its value is still within tolerance of the
            // saved baseline; isPosChanged is true if any one has drifted. For example, a 0.05
            // move stays clean, while 0.1 or more marks the placement changed.
            bool posChange = Vector3.Distance(_newestSavedPos, _procedureTransform.position) < PositionTolerance;
            bool rotChange = Quaternion.Angle(_newestSavedRot, _procedureTransform.rotation) < RotationTolerance;
            bool floorChange = Mathf.Abs(_newestFloorOffset - MonoSingleton<ContentSpaceManager>.Instance.ActiveContentSpace.FloorOffset) < FloorOffsetTolerance;
            bool isPosChanged = !(posChange && rotChange && floorChange);

            if (_posChanged != isPosChanged)
            {
                _posChanged = isPosChanged;
                // Published only on a transition, so subscribers are not notified every frame.
                _procedureManagerState.ProcedurePosChangedInPB.Set(_posChanged, false);
            }
        }

        void OnExternalSavePosChange()
        {
            // When the flag was published from CalculatePosChanges, _posChanged already holds the
            // same value. This branch therefore acts only when the flag is cleared elsewhere while
            // this panel still sees unsaved changes, and it adopts the current placement as saved.
            bool isPosChanged = _procedureManagerState.ProcedurePosChangedInPB.Value;
            if (_posChanged != isPosChanged && !isPosChanged)
            {
                _newestSavedPos = _procedureTransform.position;
                _newestSavedRot = _procedureTransform.rotation;
                _newestFloorOffset = MonoSingleton<ContentSpaceManager>.Instance.ActiveContentSpace.FloorOffset;
            }
        }

        void UpdateButtonColor()
        {
            if (_buttonStyle != null)
            {
                // Invert marks unsaved placement changes and Dark marks the saved state; the null
                // check covers a button without a StylableButton component.
                _buttonStyle.ButtonColorTheme = _posChanged ? StylableButton.ColorTheme.Invert : StylableButton.ColorTheme.Dark;
            }
        }

        async Task DoSelect()
        {
            // The gizmo is driven through the editor's ProcedureEditViewSync. The tracker info
            // names the "Position" and "Rotation" values, targets the procedure root object, and
            // plugs in BuildGizmo as the handle filter and UpdateTracker as the update callback.
            ProcedureEditViewSync sync = CommonSetupScript.StaticReference.ProcedureEditor.GetComponent<ProcedureEditViewSync>();
            TrackerInfo tInfo = new TrackerInfo(_tracker, true);
            tInfo.SetPosition("Position");
            tInfo.SetRotation("Rotation", null);
            tInfo.SetCustomTarget(_procedureTransform.gameObject);
            tInfo.SetHandleFilterFunc(BuildGizmo);
            tInfo.SetUpdateTrackerFunc(UpdateTracker);
            await sync.SetTransformManipulationContext(tInfo);
        }

        /// <summary>
        /// Set up transform gizmo for procedure placement.
        /// Only allow changing position and rotation (ie disallow scaling).
        /// Only allow changing the entire transform, not breaking apart into x,y,z parts (though this is possible, there's no good reason to need this feature).
        /// </summary>
        void BuildGizmo(TrackerInfo tinfo, TypeInstanceTracker tracker, out Vector3 posFilter, out Vector3 rotFilter, out Vector3 scaleFilter)
        {
            // All three out vectors must be assigned. Zeroing them together leaves scaleFilter all
            // zero, while position and rotation then get the per-axis values 1, 2 and 3.
            posFilter = rotFilter = scaleFilter = Vector3.zero;
            rotFilter[0] = 1;
            rotFilter[1] = 2;
            rotFilter[2] = 3;
            posFilter[0] = 1;
            posFilter[1] = 2;
            posFilter[2] = 3;
        }

        /// <summary>
        /// Update progedure placement based on transform gizmo input.
        /// Using UpdateTracker instead of Native callback per limitations noted in docs; 
        /// we need to react to the gizmo being used, and not any external mutations to the values through other means.
        /// </summary>
        void UpdateTracker(TrackerInfo tInfo, TypeInstanceTracker tracker, TransformValueSet dragStartTransform, TransformValueSet dragEndTransform, TransformValueSet dragChangesTransform, GameObject movedObject, Action<TypeInstanceTracker, object> aggregateUpdateFunc)
        {
            // Reads the moved object's world pose after the drag and routes it through
            // MoveProcedureAction, so gizmo drags go onto the undo stack and merge within the 0.5
            // s window like slider drags.
            Vector3 newPosition = movedObject.transform.position;
            Quaternion newRotation = movedObject.transform.rotation;
            MoveProcedureAction(newPosition, newRotation);
        }

        void OnSaveSpace()
        {
            PopupManager popupManager = MonoSingleton<PopupManager>.Instance;
            // Only the "Save to space" button runs SaveSpace; Cancel has no callback, so
            // dismissing the popup leaves everything unchanged.
            popupManager.CallRequestPopup(new RequestPopupSettings
            {
                Header = "Save placement",
                Message = "The position of the procedure will be changed in the space.",
                Buttons = new List<PopupButton>
                {
                    new PopupButton("Cancel"),
                    new PopupButton("Save to space", SaveSpace, StylableButton.ColorTheme.Invert),
                },
                BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = true }
            });
        }

        async void SaveSpace() 
        {
            SynergyPopup popup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Saving space with procedure placement");
            // file stays null if SaveSpace throws, which skips the baseline update below.
            BackendFileInfo file = null;

            try
            {
                file = await _procedureEditor.SaveSpace();
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so a failed save shows no confirmation and
                // the placement stays marked as changed.
                Debug.LogException(e);
            }
            finally
            {
                // The spinner closes on both success and failure.
                popup.ClosePopup();
            }

            // The baseline moves to the current placement only after a successful save; on the
            // next frame CalculatePosChanges then finds no drift and clears the shared flag.
            if (file != null)
            {
                _newestSavedPos = _procedureTransform.position;
                _newestSavedRot = _procedureTransform.rotation;
                _newestFloorOffset = MonoSingleton<ContentSpaceManager>.Instance.ActiveContentSpace.FloorOffset;
                MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings
                {
                    Message = "Saved space with procedure placement",
                    MessageType = PopupManager.MessageType.Confirm,
                });
            }
        }
    }
}
