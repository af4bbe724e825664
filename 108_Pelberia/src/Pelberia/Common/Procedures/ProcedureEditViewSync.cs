using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Pelberia.Common;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures.HandEmulation;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Multiplayer.Avatars;
using Synergy.StateManager;
using Pelberia.Common.Undo;
using RTG;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Init assigns this component as the JsonEditorManager's ValidationHandler, so GetDefaultValue
    /// and GetCachedErrorDescriptions are reached through that interface; everything else is driven
    /// by the event subscriptions made in Init.
    /// </summary>
    public class ProcedureEditViewSync : MonoBehaviour, IJsonValidationHandler
    {
        private ProcedureEditor _procedureEditor;
        public ProcedureEditor Editor { get { return _procedureEditor; } }

        /// <summary>
        /// Names of helper objects that must not be treated as scene content: the child and temp
        /// objects created here plus two further names; IsGizmoObject checks against this set when
        /// helper siblings are moved along with the main object during a drag.
        /// </summary>
        public static readonly HashSet<string> GizmoNames = new HashSet<string> {
            ChildGizmoName, TempGizmoName,
            "NEVERNAME_Colliders_temp",
            "NEVERNAME_ColliderCenter_temp"
        };
        /// <summary>
        /// Field names whose string value is treated as a reference name and looked up as a
        /// GameObject when focusing the camera; string fields with any other name are ignored by
        /// OnFocusRequested.
        /// </summary>
        private static readonly HashSet<string> TargetReferencesFieldNames = new HashSet<string> {
            "Target", "Destination", "Alias", "Tool", "Source"
        };

        /// <summary>
        /// Name given to the child helper object created in UpdateContext.
        /// </summary>
        private const string ChildGizmoName = "__CHILDGIZMO__";
        private const string TempGizmoName = "__TEMPGIZMO__";

        /// <summary>
        /// Prefab instantiated at most once, on the first child info that carries a hand pose; the
        /// instance is then reused and only re-parented and re-posed.
        /// </summary>
        [SerializeField]
        private HandEmulator _handEmulatorPrefab;

        /// <summary>
        /// Prefab copied under the manipulated object by AddTeleportUserZoneGizmo.
        /// </summary>
        [SerializeField]
        private GameObject _teleportUserZoneGizmo;

        /// <summary>
        /// The single hand emulator instance; UpdateGizmo deactivates it whenever there is no main
        /// object, and UpdateContext reactivates it.
        /// </summary>
        private HandEmulator _handEmulatorInstance;

        /// <summary>
        /// Collects set actions while a gizmo is dragged; every drag-end handler calls
        /// RollBackAndPerformAggregatedSetActions on it once the final values are written.
        /// </summary>
        private SetActionAggregator _setActionAggregator;

        private JsonEditorManager _jsonEditorManager;

        /// <summary>
        /// Cache from a concrete type to its resolved handler. It also stores null for types with
        /// no handler, so a failed lookup is not repeated and TryGetValue then reports false
        /// through the null check.
        /// </summary>
        private Dictionary<Type, TypeSyncHandlerBase> _typeHandlers = new Dictionary<Type, TypeSyncHandlerBase>();
        /// <summary>
        /// Handlers in registration order; GetHandlerForType scans it from the end, so when several
        /// registered types match, the one registered last wins.
        /// </summary>
        private List<(Type type, TypeSyncHandlerBase handler)> _prioritizedTypeHandlers = new List<(Type type, TypeSyncHandlerBase handler)>();

        /// <summary>
        /// Validation results per tracker, reused until the undo stack's change counter moves on.
        /// </summary>
        private Dictionary<TypeInstanceTracker, ErrorDescriptionBundle> _cachedErrors = new Dictionary<TypeInstanceTracker, ErrorDescriptionBundle>();

        /// <summary>
        /// Backing field shared by the public read-only TrackerInfo property and the private
        /// _trackerInfo property used throughout this class.
        /// </summary>
        private TrackerInfo __trackerInfo;
        public TrackerInfo TrackerInfo { get { return __trackerInfo; } }
        private TrackerInfo _trackerInfo
        {
            get { return __trackerInfo; }
            set { __trackerInfo = value; }
        }

        /// <summary>
        /// Reference name or UID of the object being manipulated, with any prefix removed. It is
        /// null when the target is a custom object or a temp object, and it is only used to fetch
        /// the start position in SetTransformManipulationContext.
        /// </summary>
        private string _currentManipulationId;
        /// <summary>
        /// Object that the main gizmo moves; this is the hand emulator instead of the resolved
        /// object when the child info has a hand pose.
        /// </summary>
        private GameObject _currentManipulatedObject;
        /// <summary>
        /// True only while _currentManipulatedObject is a temp object created here, so it is
        /// destroyed when the context changes; objects found by reference, custom targets and the
        /// hand emulator are never destroyed here.
        /// </summary>
        private bool _rememberToDestroyObject;
        /// <summary>
        /// Temp object set aside when the hand emulator replaces it as the manipulated object; it
        /// is destroyed on the next UpdateContext or ClearVisibleManipulation.
        /// </summary>
        private GameObject _replacedTempObject;

        /// <summary>
        /// Helper child created fresh in every UpdateContext that has child info; it carries the
        /// highlighter, optional box collider and child gizmo.
        /// </summary>
        private GameObject _currentChildObject;
        private Highlighter _highlighter;
        private ObjectTransformGizmo _transformGizmo;
        private RTG.Gizmo _colliderGizmo;

        private RTG.Gizmo _childColliderGizmo;
        private ObjectTransformGizmo _progressGizmo;
        private ObjectTransformGizmo _childGizmo;

        /// <summary>
        /// Static, so the local/global choice is shared by all instances and survives context
        /// changes; UpdateTransformSpace toggles it.
        /// </summary>
        private static GizmoSpace _transformSpace = GizmoSpace.Local;

        /// <summary>
        /// Handle id groups for the RTG gizmos, used to show or hide handles per axis and to choose
        /// the axis for uniform scaling.
        /// </summary>
        private static int[] _xPosHandles = {
            GizmoHandleId.PXCap, GizmoHandleId.NXCap, GizmoHandleId.NXSlider, GizmoHandleId.PXSlider
        };
        private static int[] _yPosHandles = {
            GizmoHandleId.PYCap, GizmoHandleId.NYCap, GizmoHandleId.NYSlider, GizmoHandleId.PYSlider
        };
        private static int[] _zPosHandles = {
            GizmoHandleId.PZCap, GizmoHandleId.NZCap, GizmoHandleId.NZSlider, GizmoHandleId.PZSlider
        };
        private static int[] _posDoubleSliders = {
            GizmoHandleId.XYDblSlider, GizmoHandleId.ZXDblSlider, GizmoHandleId.YZDblSlider
        };
        /// <summary>
        /// Static initializers run in textual order, so these combined arrays must stay below the
        /// arrays they concatenate or they would read null.
        /// </summary>
        private static int[] _posHandles = _xPosHandles.Concat(_yPosHandles).Concat(_zPosHandles).Concat(_posDoubleSliders).ToArray();
        private static int[] _rotHandles = {
            GizmoHandleId.XRotationSlider,  GizmoHandleId.YRotationSlider, GizmoHandleId.ZRotationSlider, GizmoHandleId.CamZRotation, GizmoHandleId.CamXYRotation
        };
        private static int[] _scaleHandles = {
            GizmoHandleId.MidScaleCap
        };
        /// <summary>
        /// Every handle id this class manages; SetTransformGizmoHandleSettings hides all of them
        /// before applying the new visibility.
        /// </summary>
        private static int[] _allHandles = _posHandles.Concat(_rotHandles).Concat(_scaleHandles).ToArray();

        /// <summary>
        /// Snapshots taken in the drag-begin callbacks and used as the reference for relative
        /// values during the drag and at drag end.
        /// </summary>
        private TransformValueSet _startDragTransformValue;
        private TransformValueSet _startChildDragTransformValue;
        private ColliderValueSet _startDragColliderValue;

        private ProcedureManagerState _managerState;
        private string _selectionLocalId;
        /// <summary>
        /// Progress height offset at drag start; a new height is this value plus the indicator's
        /// vertical movement, e.g. 0.2 plus 0.05 gives 0.25.
        /// </summary>
        private float _progressDragStartValue;
        /// <summary>
        /// While true, UpdateGizmo neither overwrites the indicator height from the tracker nor
        /// redraws the highlights, so the drag is not undone mid-gesture.
        /// </summary>
        private bool _draggingProgressIndicator;
        /// <summary>
        /// Handler-level tracker whose objects are currently highlighted; when it is non-null, a
        /// focus change clears the existing highlights first.
        /// </summary>
        private TypeInstanceTracker _lastHighlightFocus;

        /// <summary>
        /// Counter rather than flag so suppression can nest; every increment is paired with a
        /// decrement in a finally block. While it is above zero, RefreshTypeHandler skips
        /// handler.Refresh and OnPostSetActionPerformed only updates the gizmo.
        /// </summary>
        private int _noRefresh;
        /// <summary>
        /// While above zero, OnPostSetActionPerformed returns at once; it is raised around child
        /// collider writes during a drag.
        /// </summary>
        private int _noPostSetAction;

        /// <summary>
        /// Must be called once before the component is used. It subscribes to editor events and to
        /// static undo-record events, which OnDestroy has to remove again, and registers all
        /// handlers. Registration order matters because GetHandlerForType prefers the last
        /// registered handler whose type matches.
        /// </summary>
        public void Init(ProcedureEditor procedureEditor, JsonEditorManager jsonEditorManager)
        {
            _procedureEditor = procedureEditor;
            _setActionAggregator = new SetActionAggregator();
            _jsonEditorManager = jsonEditorManager;
            _jsonEditorManager.ValidationHandler = this;
            _managerState = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            // Re-evaluated whenever ProcedureEditMode changes, so leaving EditOnly drops gizmos
            // and temp objects.
            SynergyStateManager.Subscribe<ProcedureEditViewSync>(this, OnEditStateChanged, _managerState.ProcedureEditMode);

            _jsonEditorManager.OnUpdateFocus += OnUpdateFocus;
            _jsonEditorManager.OnSelectionChanged += OnJsonSelectionChanged;
            _jsonEditorManager.OnSelectionRefreshed += OnJsonSelectionRefreshed;
            _jsonEditorManager.OnDoubleClickTriggered += OnDoubleClickTriggered;
            _jsonEditorManager.OnFocusRequested += OnFocusRequested;

            SetActionRecord.OnUpgradeSetAction += OnUpgradeSetAction;
            SetActionRecord.OnPreSetActionPerformed += OnPreSetActionPerformed;
            SetActionRecord.OnPostSetActionPerformed += OnPostSetActionPerformed;
            ChangeGuidanceRecord.OnPostChangeGuidancePerformed += OnPostChangeGuidancePerformed;

            InsertOrDeleteAction.OnPreDeleteActionPerformed += OnPreDeleteActionPerformed;
            InsertOrDeleteAction.OnPostDeleteActionPerformed += OnPostDeleteActionPerformed;
            InsertOrDeleteAction.OnPreInsertActionPerformed += OnPreInsertActionPerformed;
            InsertOrDeleteAction.OnPostInsertActionPerformed += OnPostInsertActionPerformed;

            // A handler added after a type has been looked up does not affect that type, because
            // the first result, including a miss, stays cached in _typeHandlers.
            RegisterTypeHandler(new ProcedureSyncHandler(this));
            RegisterTypeHandler(new TransformSyncHandler(this));
            RegisterTypeHandler(new ContentConfigurationSyncHandler(this));
            RegisterTypeHandler(new ContentInstanceSyncHandler(this));
            RegisterTypeHandler(new ColliderDescriptionSyncHandler(this));
            RegisterTypeHandler(new TargetReferenceSyncHandler(this));
            RegisterTypeHandler(new HierarchyTransformSyncHandler(this));
            RegisterTypeHandler(new AudioContentConfigurationSyncHandler(this));
            RegisterTypeHandler(new GenericOperationSyncHandler(this));
            RegisterTypeHandler(new TransformOperationSyncHandler(this));
            RegisterTypeHandler(new GrabAndPlaceOperationSyncHandler(this));
            RegisterTypeHandler(new UseToolOperationSyncHandler(this));
            RegisterTypeHandler(new LookAtOperationSyncHandler(this));
            RegisterTypeHandler(new WaitOperationSyncHandler(this));
            RegisterTypeHandler(new ObjectCollisionOperationSyncHandler(this));
            RegisterTypeHandler(new MoveToOperationSyncHandler(this));
            RegisterTypeHandler(new QuizOperationSyncHandler(this));
            RegisterTypeHandler(new PressOperationSyncHandler(this));
            RegisterTypeHandler(new MoveObjectOperationSyncHandler(this));
            RegisterTypeHandler(new RotateObjectOperationSyncHandler(this));
            RegisterTypeHandler(new GenericConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new TransformActionSyncHandler(this));
            RegisterTypeHandler(new ImageConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new GrabbableConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new ToggleEventConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new ProcedurePanelTransformSyncHandler(this));
            RegisterTypeHandler(new AnimationConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new MaterialConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new EquipConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new VisibilityConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new PlayVideoConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new MoveUsersActionSyncHandler(this));
            RegisterTypeHandler(new AudioConfigurationActionSyncHandler(this));
            RegisterTypeHandler(new EventConfigurationListSyncHandler(this));
        }

        /// <summary>
        /// Any edit mode other than EditOnly clears the manipulation context, which destroys the
        /// temp and child objects and removes all gizmos.
        /// </summary>
        private void OnEditStateChanged()
        {
            if (_managerState.ProcedureEditMode.Value != ProcedureManagerState.EditMode.EditOnly) ClearCurrentManipulation();
        }

        /// <summary>
        /// Walks up the tracker parents until one has a handler for its DisplayType. The trackers
        /// passed on the way are returned in order from just below the handler down to the original
        /// selection. Example: selection C with parent B and grandparent A, where only A is
        /// handled, gives handlerSelection A and selectedChildren [B, C]. On failure it returns
        /// false with null outputs, and the list holds the whole chain.
        /// </summary>
        private bool GetRecursiveHandlerForType(TypeInstanceTracker selection, out TypeInstanceTracker handlerSelection, out TypeSyncHandlerBase typeHandler, out List<TypeInstanceTracker> selectedChildren)
        {
            handlerSelection = null;
            typeHandler = null;
            selectedChildren = new List<TypeInstanceTracker>();

            while (selection != null)
            {
                if (GetHandlerForType(selection.DisplayType, out typeHandler))
                {
                    handlerSelection = selection;
                    return true;
                }

                // Inserting at the front keeps the list ordered top-down, even though the walk
                // goes bottom-up.
                selectedChildren.Insert(0, selection);
                selection = selection.Parent;
            }

            return false;
        }

        /// <summary>
        /// Resolves a handler by exact type from the cache, else by the last registered handled
        /// type that is assignable from the given type, so a handler for a base type also serves
        /// subclasses. Both hits and misses are cached.
        /// </summary>
        private bool GetHandlerForType(Type type, out TypeSyncHandlerBase handler)
        {
            if (_typeHandlers.TryGetValue(type, out handler))
                return handler != null;

            for (int i = _prioritizedTypeHandlers.Count - 1; i >= 0; i--)
            {
                (Type baseType, TypeSyncHandlerBase baseHandler) = _prioritizedTypeHandlers[i];
                if (baseType.IsAssignableFrom(type))
                {
                    handler = baseHandler;
                    _typeHandlers[type] = baseHandler;
                    return true;
                }
            }

            _typeHandlers[type] = null;
            handler = null;
            return false;
        }

        /// <summary>
        /// Advances the procedure to the pre-change time of the parent list, so the scene shows the
        /// state before the object is inserted.
        /// </summary>
        private void OnPreInsertActionPerformed(InsertOrDeleteAction action, List<string> parentAddress, int index, object addedObject)
        {
            List<object> parentChain = _procedureEditor.UndoStack.GetObjectChain(parentAddress, null, false);
            // The returned task is not awaited here, so this hook goes on as soon as the advance
            // first yields.
            GoToHandlerTime(parentChain, true);
        }

        /// <summary>
        /// After an insert, the new object's own handler receives AddNew with its index, then the
        /// nearest handled parent receives ChildChanged, and finally the live player panel and
        /// editor windows are refreshed.
        /// </summary>
        private void OnPostInsertActionPerformed(InsertOrDeleteAction action, List<string> parentAddress, int index, object addedObject)
        {
            List<object> parentChain = _procedureEditor.UndoStack.GetObjectChain(parentAddress, null, false);

            if (GetHandlerForType(addedObject.GetType(), out TypeSyncHandlerBase typeHandler))
                typeHandler.AddNew(action, parentChain, index, addedObject);

            RefreshParentOnChange(parentChain, parentAddress);

            _procedureEditor.CurrentLivePlayer.State.CallbackHandler.RefreshPanel();
            _procedureEditor.WindowManager.ForceRefresh();
        }

        /// <summary>
        /// Tells the nearest handled object in the parent chain that a child changed, using the
        /// post-change editable time; a null localId is still appended to the name list that
        /// GetHandlerWithExtra builds.
        /// </summary>
        private void RefreshParentOnChange(List<object> parentChain, List<string> parentAddress)
        {
            TypeSyncHandlerBase typeHandler = GetHandlerWithExtra(
                parentChain, parentAddress, null,
                out object handledObject, out _, out _, out DetailedStateTarget timeTarget
            );
            if (typeHandler != null)
                typeHandler.ChildChanged(handledObject, timeTarget);
        }

        /// <summary>
        /// Runs before a value is set. It finds the nearest handled object above the target, builds
        /// the name path from that object down to localId, and lets the handler adjust the
        /// pre-change time before the procedure is advanced to it.
        /// </summary>
        private void OnPreSetActionPerformed(List<string> parentAddress, string localId, object newvalue)
        {
            List<object> parentChain = _procedureEditor.UndoStack.GetObjectChain(parentAddress, localId, true);

            TypeSyncHandlerBase typeHandler = GetHandlerInParents(parentChain, out object handledObject, out List<object> childList);
            List<string> childNameList = new List<string>(parentAddress);
            childNameList.Add(localId);
            if (handledObject != null)
            {
                // Drops the names above the handled object. Example: names [A, B, C, D] with the
                // handled object at chain index 1 leaves [B, C, D]. This assumes the chain and the
                // address line up entry for entry.
                int handlerIndex = parentChain.IndexOf(handledObject);
                childNameList.RemoveRange(0, handlerIndex);
            }
            // preTime true asks for the time just before the change rather than after it.
            DetailedStateTarget timeTarget = TypeSyncHandlerBase.GetEditableTime(parentChain, true);
            if (typeHandler != null)
            {
                // Without a time the handler cannot be positioned, so the advance is skipped
                // entirely. When no handler exists the advance still runs, and does nothing if
                // timeTarget is null.
                if (timeTarget == null)
                {
                    Debug.LogError("Could not find time target for " + parentAddress.ToStringList());
                    return;
                }
                typeHandler.ModifyTime(timeTarget, childNameList, true);
            }
            GoToHandlerTime(timeTarget);
        }

        /// <summary>
        /// The deleted object is appended to the chain so the pre time is computed for the object
        /// itself, then its handler gets PreDelete while the object still exists in the scene.
        /// </summary>
        private void OnPreDeleteActionPerformed(List<string> listAddress, int index, object deletedObject)
        {
            List<object> parentChain = _procedureEditor.UndoStack.GetObjectChain(listAddress, null, false);
            List<object> objectsList = new List<object>(parentChain);
            objectsList.Add(deletedObject);
            GoToHandlerTime(objectsList, true);

            Type childType = GetChildType(deletedObject, parentChain);

            if (childType != null && GetHandlerForType(childType, out TypeSyncHandlerBase typeHandler))
                typeHandler.PreDelete(parentChain, deletedObject);
        }

        /// <summary>
        /// Returns the child's runtime type. For a null child, the element type is derived from the
        /// last object in the chain, which is the list being edited; it returns null when the chain
        /// is null or empty.
        /// </summary>
        private Type GetChildType(object child, List<object> parentChain)
        {
            return child != null ? child.GetType() :
                   parentChain != null && parentChain.Count > 0 ? DisplayTypeInfo.GetChildTypeFromListType(parentChain[parentChain.Count - 1].GetType()) :
                   null;
        }

        /// <summary>
        /// Mirrors the insert path: the deleted type's handler gets PostDelete, then the parent
        /// handler gets ChildChanged, then the panel and windows refresh. The type is resolved with
        /// GetChildType because deletedObject may be null.
        /// </summary>
        private void OnPostDeleteActionPerformed(List<string> listAddress, int index, object deletedObject)
        {
            List<object> parentChain = _procedureEditor.UndoStack.GetObjectChain(listAddress, null, false);

            Type childType = GetChildType(deletedObject, parentChain);

            if (childType != null && GetHandlerForType(childType, out TypeSyncHandlerBase typeHandler))
                typeHandler.PostDelete(parentChain, deletedObject);

            RefreshParentOnChange(parentChain, listAddress);

            _procedureEditor.CurrentLivePlayer.State.CallbackHandler.RefreshPanel();
            _procedureEditor.WindowManager.ForceRefresh();
        }

        /// <summary>
        /// Only acts when the changed locale is the live player's active language. Guidance
        /// directly on a Step is applied by advancing there and replaying it through the voice
        /// guidance player; any other owner is refreshed through its handler. Indexing Count - 2
        /// relies on the chain holding at least two objects.
        /// </summary>
        private async void OnPostChangeGuidancePerformed(List<string> parentAddress, string localId, string locale, string languageCode, string guidanceId, string newGuidance)
        {
            List<object> objectChain = _procedureEditor.UndoStack.GetObjectChain(parentAddress, localId, true);
            if ((string)_procedureEditor.CurrentLivePlayer.State.ActiveLanguage == locale)
            {
                if (objectChain[objectChain.Count - 2] is Step)
                {
                    await GoToHandlerTime(objectChain);
                    _procedureEditor.CurrentLivePlayer.VoiceGuidancePlayer.ApplyFromEdit(guidanceId);
                }
                else
                {
                    TypeSyncHandlerBase typeHandler = GetHandlerWithExtra(
                        objectChain, parentAddress, localId,
                        out object handledObject, out _, out List<string> childNameList, out DetailedStateTarget timeTarget
                    );
                    if (timeTarget == null)
                    {
                        Debug.LogError("Could not find time target for " + parentAddress.ToStringList());
                        return;
                    }
                    await RefreshTypeHandler(typeHandler, timeTarget, childNameList, handledObject);
                }
            }
        }

        /// <summary>
        /// Lets the nearest handler replace a set action record with an upgraded one. It returns
        /// null when the address is null or no handler is found.
        /// </summary>
        private ActionRecord OnUpgradeSetAction(ActionRecord oldRecord, List<string> parentAddress, string localId, object newValue)
        {
            Debug.Log("OnUpgradeSetActionPerformed local " + localId + " parent " + parentAddress.ToStringList());
            if (parentAddress == null) return null;

            List<string> addressChain = new List<string>(parentAddress);
            addressChain.Add(localId);
            List<object> objectChain = _procedureEditor.UndoStack.GetObjectChain(addressChain, null, true);

            TypeSyncHandlerBase typeHandler = GetHandlerInParents(objectChain, out object handledObject, out List<object> childObjectList);

            if (typeHandler != null)
            {
                // childObjectList holds the objects below the handler, so its count is how many
                // trailing names belong to the handled object's sub-path.
                int objectDepth = childObjectList.Count;

                // Example: address [a, b, c, d] with two objects below the handler gives
                // childNameList [c, d] and parentParentAddress [a, b].
                List<string> childNameList = addressChain.GetRange(addressChain.Count - objectDepth, objectDepth);
                List<string> parentParentAddress = addressChain.GetRange(0, addressChain.Count - objectDepth);

                return typeHandler.UpgradeSetAction(oldRecord, parentParentAddress, handledObject, newValue, childNameList);
            }
            return null;
        }

        /// <summary>
        /// Runs after a value is set. The handler's time is adjusted and reached, then the handler
        /// refreshes; the collider component, transform component and gizmos of the current object
        /// are updated with the new value, and a structural layout is requested. The ID and
        /// FileName fields also force a window refresh, since they change what the windows list.
        /// </summary>
        private async void OnPostSetActionPerformed(List<string> parentAddress, string localId, object newValue)
        {
            // Raised around child collider writes during a drag, so none of the refresh below runs
            // for them.
            if (_noPostSetAction > 0) return;

            List<object> objectChain = _procedureEditor.UndoStack.GetObjectChain(parentAddress, localId, true);

            TypeSyncHandlerBase typeHandler = GetHandlerWithExtra(
                objectChain, parentAddress, localId,
                out object handledObject, out _, out List<string> childNameList, out DetailedStateTarget timeTarget);
            if (timeTarget == null)
            {
                Debug.LogError("Could not find time target for " + parentAddress.ToStringList());
                return;
            }

            // True only when a handler exists and a time was found; without a handler the
            // procedure is still advanced, but nothing else is updated.
            if (await RefreshTypeHandler(typeHandler, timeTarget, childNameList, handledObject))
            {
                if (_currentManipulatedObject != null)
                {
                    UpdateColliderComponent(_trackerInfo, _currentManipulatedObject, _colliderGizmo, localId, newValue);
                    UpdateComponent(_trackerInfo, _currentManipulatedObject, localId, newValue);
                    UpdateGizmo();
                }
                _jsonEditorManager.RequestLayout(JsonWindow.LayoutLevel.Structure);
            }

            // If we are in playback refreshing fields will cause timeline tracks to refresh, which will cause them to be removed due to lack of focus
            if (_noRefresh > 0)
            {
                UpdateGizmo();
                return;
            }

            if (localId == "ID" || localId == "FileName")
            {
                _procedureEditor.WindowManager.ForceRefresh();
            }
        }

        /// <summary>
        /// Lets the handler adjust the post-change time, advances there, then refreshes the handler
        /// unless refresh is suppressed. It returns true only when both a time and a handler exist.
        /// With only a time it just advances, and with no time it does nothing.
        /// </summary>
        private async Task<bool> RefreshTypeHandler(TypeSyncHandlerBase typeHandler, DetailedStateTarget timeTarget, List<string> childNameList, object handledObject)
        {
            if (timeTarget != null)
                if (typeHandler != null)
                {
                    typeHandler.ModifyTime(timeTarget, childNameList, false);
                    await GoToHandlerTime(timeTarget);
                    if (_noRefresh <= 0)
                        typeHandler.Refresh(handledObject, timeTarget);
                    return true;
                }
                else
                    await GoToHandlerTime(timeTarget);
            return false;
        }

        /// <summary>
        /// Same lookup as the pre-set hook, but group-in-foldable entries are removed from the
        /// address before the leading names are trimmed, and the time is the post-change time
        /// because preTime defaults to false.
        /// </summary>
        private TypeSyncHandlerBase GetHandlerWithExtra(List<object> objectChain, List<string> parentAddress, string localId, out object handledObject, out List<object> childObjectList, out List<string> childNameList, out DetailedStateTarget timeTarget)
        {
            TypeSyncHandlerBase typeHandler = GetHandlerInParents(objectChain, out handledObject, out childObjectList);
            childNameList = new List<string>(parentAddress);
            childNameList.Add(localId);
            childNameList = TypeInstanceTracker.RemoveGroupInFoldableFromAddress(childNameList);
            if (handledObject != null)
            {
                int handlerIndex = objectChain.IndexOf(handledObject);
                childNameList.RemoveRange(0, handlerIndex);
            }
            timeTarget = TypeSyncHandlerBase.GetEditableTime(objectChain);
            return typeHandler;
        }

        /// <summary>
        /// Computes the editable time for the chain (pre or post change) and awaits the procedure
        /// advancing to it; it returns that target, or null after logging when no time exists.
        /// </summary>
        private async Task<DetailedStateTarget> GoToHandlerTime(List<object> objectChain, bool preTime = false)
        {
            DetailedStateTarget detailTarget = TypeSyncHandlerBase.GetEditableTime(objectChain, preTime);
            if (detailTarget != null)
            {
                Debug.Log("GoToHandlerTime Advancing procedure to " + detailTarget + " pre " + preTime);
                await _procedureEditor.AdvanceProcedureTo(detailTarget);
                return detailTarget;
            }
            Debug.Log("Could not find a time for this target");
            return null;
        }

        /// <summary>
        /// Variant for a time that is already known; a null target is ignored.
        /// </summary>
        private async Task GoToHandlerTime(DetailedStateTarget detailTarget)
        {
            if (detailTarget != null)
            {
                await _procedureEditor.AdvanceProcedureTo(detailTarget);
            }
        }

        /// <summary>
        /// Scans from the deepest object upwards and returns the handler of the nearest object that
        /// has one, skipping null entries; handledObject is null when nothing matches.
        /// </summary>
        private TypeSyncHandlerBase GetHandlerInParents(List<object> objectChain, out object handledObject)
        {
            handledObject = null;
            if (objectChain == null) return null;
            for (int i = objectChain.Count - 1; i >= 0; i--)
            {
                object obj = objectChain[i];
                if (obj != null)
                {
                    Type type = obj.GetType();
                    if (GetHandlerForType(type, out TypeSyncHandlerBase typeHandler))
                    {
                        handledObject = obj;
                        return typeHandler;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Like the overload above, but also returns every entry passed before the handled object,
        /// nulls included, deepest first. Example: chain [P, S, X, null] with only P handled gives
        /// childList [null, X, S]. When nothing is handled, the list holds the whole chain.
        /// </summary>
        private TypeSyncHandlerBase GetHandlerInParents(List<object> objectChain, out object handledObject, out List<object> childList)
        {
            handledObject = null;
            childList = new List<object>();
            if (objectChain == null) return null;
            for (int i = objectChain.Count - 1; i >= 0; i--)
            {
                object obj = objectChain[i];
                if (obj == null)
                {
                    childList.Add(obj);
                    continue;
                }
                Type type = obj.GetType();
                if (GetHandlerForType(type, out TypeSyncHandlerBase typeHandler))
                {
                    handledObject = obj;
                    return typeHandler;
                }
                childList.Add(obj);
            }
            return null;
        }

        /// <summary>
        /// Re-applies the current selection to its handler through RefreshSelect without moving the
        /// procedure time; a selection with no handled ancestor is ignored.
        /// </summary>
        private async void OnJsonSelectionRefreshed(TypeInstanceTracker newSelection)
        {
            if (newSelection == null) return;

            GetRecursiveHandlerForType(newSelection, out TypeInstanceTracker handlerSelection, out TypeSyncHandlerBase typeHandler, out List<TypeInstanceTracker> selectedChildren);

            if (handlerSelection != null)
            {
                typeHandler.RefreshSelect(handlerSelection, selectedChildren);
            }
        }

        /// <summary>
        /// Highlights what the handler of the focused tracker reports. Transforms contribute their
        /// GameObjects and Colliders are highlighted directly; null entries and other component
        /// types are ignored. The previous focus tracker is not read.
        /// </summary>
        private void OnUpdateFocus(TypeInstanceTracker lastFocus, TypeInstanceTracker enteredFocus)
        {
            TypeInstanceTracker newHighlightFocus = null;
            List<TypeInstanceTracker> selectedChildren = null;
            TypeSyncHandlerBase typeHandler = null;
            if (enteredFocus != null)
            {
                GetRecursiveHandlerForType(enteredFocus, out newHighlightFocus, out typeHandler, out selectedChildren);
            }

            var setFocusGo = new HashSet<GameObject>();
            var setFocusColl = new HashSet<Collider>();
            var list = newHighlightFocus != null ? typeHandler?.ListFocusObjects(newHighlightFocus, selectedChildren) : null;
            if (list == null) list = new List<Component>();
            foreach (var comp in list)
            {
                if (comp == null) continue;
                if (comp is Transform transf)
                    setFocusGo.Add(transf.gameObject);
                else if (comp is Collider coll)
                    setFocusColl.Add(coll);
            }


            // When the computed sets already match what is highlighted, nothing is cleared or
            // re-added, so repeated focus events with the same result leave the highlights
            // untouched.
            if (setFocusGo.SetEquals(_procedureEditor.CurrentLivePlayer.EditHighlights.HighlightedObjects)
                && setFocusColl.SetEquals(_procedureEditor.HighlightedColliders ?? new List<Collider>())
            )
                return;


            // Highlights are cleared only when a previous focus was recorded here, so highlights
            // added by other code are left alone when nothing was focused before.
            if (_lastHighlightFocus != null)
            {
                _procedureEditor.CurrentLivePlayer.EditHighlights.ClearAllHighlights();
                _procedureEditor.SetHighlightedColliders(null);
            }
            _lastHighlightFocus = newHighlightFocus;
            // A focus with no handled ancestor leaves the highlights cleared and stores null.
            if (newHighlightFocus == null) return;

            foreach (var go in setFocusGo)
                _procedureEditor.CurrentLivePlayer.EditHighlights.AddHighlighterToGo(go);
            _procedureEditor.SetHighlightedColliders(setFocusColl.ToList());

        }

        /// <summary>
        /// Handles a new JSON selection. A selection whose RefreshValue(true) returns false or
        /// throws is treated as no selection. The current manipulation is always cleared first.
        /// Transform-like selections go straight to their handler; others first move the procedure
        /// to the selection's editable time, then select, and finally recompute heights and request
        /// a layout.
        /// </summary>
        private async void OnJsonSelectionChanged(TypeInstanceTracker oldselection, TypeInstanceTracker newSelection)
        {
            try
            {
                if ((newSelection?.RefreshValue(true) ?? false) == false)
                {
                    newSelection = null;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                newSelection = null;
            }

            Debug.Log("ProcedureEditViewSync OnJsonSelected " + newSelection);

            ClearCurrentManipulation();
            if (newSelection == null) return;

            // Stored so OnGizmoDragEnd can tell, by whether it parses as an integer, that a
            // timeline object is selected.
            _selectionLocalId = newSelection.LocalId;

            TypeInstanceTracker handlerSelection;
            TypeSyncHandlerBase typeHandler;
            List<TypeInstanceTracker> selectedChildren;

            GetRecursiveHandlerForType(newSelection, out handlerSelection, out typeHandler, out selectedChildren);

            // Transform-like selections are only forwarded to their handler without moving the procedure time
            if (newSelection.DisplayType == typeof(Transform) || newSelection.DisplayType == typeof(HierarchyTransformTarget)
                || typeof(HierarchyColliderTarget) == newSelection.DisplayType)
            {
                if (handlerSelection != null)
                {
                    _procedureEditor.WindowManager.HandlerSelection = handlerSelection; // This will call the FollowInitialSelection

                    typeHandler.Select(handlerSelection, selectedChildren);
                }

                return;
            }

            // The undo id chain is resolved to objects so the editable time can be taken from the
            // selection's position in the procedure.
            List<string> undoIdChain = newSelection.GetUndoIdChain();
            List<object> parentObjectChain = _procedureEditor.UndoStack.GetObjectChain(undoIdChain, null, true);

            DetailedStateTarget timeTarget = TypeSyncHandlerBase.GetEditableTime(parentObjectChain);

            if (handlerSelection != null)
            {
                // The selected child trackers are passed so the handler can narrow the time before
                // the advance is awaited; Select only runs once the scene is at that time.
                typeHandler.ModifyTime(timeTarget, selectedChildren, true);
                await GoToHandlerTime(timeTarget);

                _procedureEditor.WindowManager.HandlerSelection = handlerSelection; // This will call the FollowInitialSelection

                typeHandler.Select(handlerSelection, selectedChildren);

                newSelection.InvalidateHeightForThisAndParents();
                newSelection.Frame.Tracker?.CalcDisplayHeight();

                //To be on safe side create a layout request
                _procedureEditor.WindowManager.RequestLayout(JsonWindow.LayoutLevel.Structure);
            }
            else await GoToHandlerTime(timeTarget);

        }

        /// <summary>
        /// With no selected item, the camera focus is cleared, if the focus camera singleton
        /// exists.
        /// </summary>
        private void OnFocusRequested()
        {
            if (_jsonEditorManager.CurrentlySelectedItem == null)
            {
                MonoSingleton<RTFocusCamera>.Get?.Focus(null);
                return;
            }

            OnFocusRequested(_jsonEditorManager.CurrentlySelectedItem);
        }

        /// <summary>
        /// Focus is cleared first, so every early return leaves the camera unfocused. The
        /// manipulated object wins when present. Otherwise the target comes from the tracker value:
        /// reference strings only in the fields listed in TargetReferencesFieldNames, a
        /// ContentInstance by its UID with the prefix removed, or a hierarchy target, GameObject or
        /// Transform directly.
        /// </summary>
        private void OnFocusRequested(TypeInstanceTracker tracker)
        {
            var camera = MonoSingleton<RTFocusCamera>.Get;
            if (camera == null)
                return;

            camera.Focus(null);
            Transform targetToFocus = _currentManipulatedObject?.transform;
            if (targetToFocus == null)
            {
                switch (tracker.Value)
                {
                    case string stringValue:
                        if (!TargetReferencesFieldNames.Contains(tracker.FieldInfo.Name))
                            return; // Not a target reference field

                        GameObject referenceGO = Editor.CurrentLivePlayer.ReferenceManager.GetGameObject(stringValue, false);
                        if (referenceGO == null)
                        {
                            Debug.Log("No object found with reference: " + stringValue);
                            return;
                        }
                        targetToFocus = referenceGO.transform;
                        break;
                    case ContentInstance ci:
                        GameObject ciGO = Editor.CurrentLivePlayer.ReferenceManager.GetGameObject(ProcedureIDSet.RemovePrefix(ci.UID), true);
                        if (ciGO == null)
                        {
                            Debug.Log("No object found with UID: " + ci.UID);
                            return;
                        }
                        targetToFocus = ciGO.transform;
                        break;

                    case HierarchyTransformTarget htt:
                        targetToFocus = htt.TargetTransform;
                        break;

                    case GameObject go:
                        targetToFocus = go.transform;
                        break;

                    case Transform transform:
                        targetToFocus = transform;
                        break;

                    default:
                        return;
                }
            }

            camera.Focus(targetToFocus.gameObject, true);
        }

        /// <summary>
        /// A double click focuses the camera on the clicked tracker, the same way a focus request
        /// does.
        /// </summary>
        private void OnDoubleClickTriggered(TypeInstanceTracker tracker)
        {
            OnFocusRequested(tracker);
        }

        /// <summary>
        /// Public entry that drops the whole manipulation context.
        /// </summary>
        public void ClearAllVisible()
        {
            ClearCurrentManipulation();
        }

        /// <summary>
        /// Drops the tracker info and manipulation id before clearing the visible objects, so a
        /// later UpdateContext sees no context and clears again instead of rebuilding.
        /// </summary>
        internal void ClearCurrentManipulation()
        {
            _trackerInfo = null;
            _currentManipulationId = null;
            ClearVisibleManipulation();
        }

        /// <summary>
        /// Destroys what this class created (the owned temp object, a set-aside temp object and the
        /// child helper), clears the camera focus object and removes every gizmo through
        /// UpdateGizmo. It keeps _trackerInfo, so UpdateContext can rebuild from it.
        /// </summary>
        private void ClearVisibleManipulation()
        {
            if (_rememberToDestroyObject)
            {
                _rememberToDestroyObject = false;
                Destroy(_currentManipulatedObject);
            }
            _currentManipulatedObject = null;
            if (_replacedTempObject != null)
            {
                Destroy(_replacedTempObject);
                _replacedTempObject = null;
            }

            if (_currentChildObject != null)
            {
                // Destroy only takes effect later in the frame, so the child is detached first to
                // stop it showing up among its parent's children in the meantime.
                _currentChildObject.transform.SetParent(null);
                GameObject.Destroy(_currentChildObject);
                _currentChildObject = null;
                _highlighter = null;
            }

            var camera = MonoSingleton<RTFocusCamera>.Get;
            if (camera != null)
            {
                // _currentManipulatedObject is already null here, so this clears the camera's
                // focus object.
                camera.FocusObject = _currentManipulatedObject;
            }

            // With both objects null, UpdateGizmo removes all gizmos and deactivates the hand
            // emulator.
            UpdateGizmo();
        }

        /// <summary>
        /// The undo-record events are static, so without these removals they would keep referencing
        /// and calling this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions<ProcedureEditViewSync>(this);
            if (_jsonEditorManager != null)
            {
                _jsonEditorManager.OnUpdateFocus -= OnUpdateFocus;
                _jsonEditorManager.OnSelectionChanged -= OnJsonSelectionChanged;
                _jsonEditorManager.OnSelectionRefreshed -= OnJsonSelectionRefreshed;
                _jsonEditorManager.OnDoubleClickTriggered -= OnDoubleClickTriggered;
                _jsonEditorManager.OnFocusRequested -= OnFocusRequested;
            }

            SetActionRecord.OnUpgradeSetAction -= OnUpgradeSetAction;
            SetActionRecord.OnPostSetActionPerformed -= OnPostSetActionPerformed;
            SetActionRecord.OnPreSetActionPerformed -= OnPreSetActionPerformed;
            ChangeGuidanceRecord.OnPostChangeGuidancePerformed -= OnPostChangeGuidancePerformed;

            InsertOrDeleteAction.OnPreDeleteActionPerformed -= OnPreDeleteActionPerformed;
            InsertOrDeleteAction.OnPostDeleteActionPerformed -= OnPostDeleteActionPerformed;
            InsertOrDeleteAction.OnPreInsertActionPerformed -= OnPreInsertActionPerformed;
            InsertOrDeleteAction.OnPostInsertActionPerformed -= OnPostInsertActionPerformed;

            CleanupSession();
        }

        /// <summary>
        /// Removes all gizmos only; objects and tracker info are left as they are.
        /// </summary>
        public void CleanupSession()
        {
            CleanupGizmos();
        }

        /// <summary>
        /// Rebuilds the scene side of the current TrackerInfo. First it picks the main object: a
        /// custom target, a new owned temp object when no target name exists, or an object found by
        /// reference. Then it recreates the child helper with its parent, hand emulator, highlight
        /// and transform values. updateGizmo false lets the caller place gizmos later.
        /// </summary>
        public void UpdateContext(bool updateGizmo = true)
        {
            string childName = ChildGizmoName;
            if (_trackerInfo == null)
            {
                ClearCurrentManipulation();
                return;
            }

            // The previous owned temp object is destroyed before a new main object is chosen, so
            // temp objects never pile up under the helpers parent.
            if (_currentManipulatedObject != null && _rememberToDestroyObject)
            {
                _rememberToDestroyObject = false;
                GameObject.Destroy(_currentManipulatedObject);
            }
            if (_replacedTempObject != null)
            {
                GameObject.Destroy(_replacedTempObject);
                _replacedTempObject = null;
            }
            if (_trackerInfo.CustomTarget != null)
            {
                _currentManipulationId = null;
                _currentManipulatedObject = _trackerInfo.CustomTarget;
                _rememberToDestroyObject = false;
            }
            else if (_trackerInfo.TargetNameTracker == null)
            {
                _currentManipulationId = null;
                _currentManipulatedObject = SetupTempObject(TempGizmoName, _trackerInfo);
                _rememberToDestroyObject = true;
            }
            else
            {
                _trackerInfo.TargetNameTracker.RefreshValue();
                _currentManipulationId = _trackerInfo.TargetNameTracker.Value as string;
                // A tracker that is the UID key stores a prefixed value; the prefix is removed
                // before the reference lookup.
                if (_trackerInfo.TargetNameTracker.LocalId == ProcedureIDSet.UidKey)
                {
                    _currentManipulationId = ProcedureIDSet.RemovePrefix(_currentManipulationId);
                }
                _currentManipulatedObject = _procedureEditor.CurrentLivePlayer.ReferenceManager.GetGameObject(_currentManipulationId, true);
                _rememberToDestroyObject = false;
            }

            var camera = MonoSingleton<RTFocusCamera>.Get;
            if (camera != null)
            {
                camera.FocusObject = _currentManipulatedObject;
            }

            // A target that cannot be found clears only the visible objects and gizmos, keeping
            // the tracker info so a later call can retry.
            if (_currentManipulatedObject == null)
            {
                ClearVisibleManipulation();
                return;
            }

            if (_trackerInfo.ConditionalChildInfo != null)
            {
                // ConditionalChildInfo, when set, recomputes ChildInfo from the current tracker
                // info on every rebuild.
                _trackerInfo.ChildInfo = _trackerInfo.ConditionalChildInfo(_trackerInfo);
            }

            var childInfo = _trackerInfo.ChildInfo;
            // Create or destroy childObject
            if (_currentChildObject != null)
            {
                Debug.Log("Destroying current child object " + _currentChildObject.name);
                _currentChildObject.transform.SetParent(null);
                GameObject.Destroy(_currentChildObject);
                _currentChildObject = null;
                _highlighter = null;
                CleanupGizmo(ref _childGizmo);
                CleanupGizmo(ref _childColliderGizmo);
                CleanupGizmo(ref _progressGizmo);
            }
            if (childInfo != null)
            {
                _currentChildObject = new GameObject(childName);
                // Parent new child object
                if (childInfo.CustomParentTracker != null)
                {
                    childInfo.CustomParentTracker.RefreshValue();
                    var parentUid = childInfo.CustomParentTracker.Value as string;
                    if (childInfo.CustomParentTracker.LocalId == ProcedureIDSet.UidKey)
                    {
                        parentUid = ProcedureIDSet.RemovePrefix(_currentManipulationId);
                    }
                    var newParentGo = _procedureEditor.CurrentLivePlayer.ReferenceManager.GetGameObject(parentUid, true);
                    if (newParentGo == null)
                    {
                        // Can't find parent
                        ClearVisibleManipulation();
                        return;
                    }
                    _currentChildObject.transform.SetParent(newParentGo.transform, false);
                }
                else if (childInfo.ParentToManipulatedObjectsParent)
                {
                    _currentChildObject.transform.SetParent(_currentManipulatedObject.transform.parent, false);
                    _currentChildObject.transform.localRotation = Quaternion.identity;
                    _currentChildObject.transform.position = _currentManipulatedObject.transform.position;
                }
                else
                {
                    _currentChildObject.transform.SetParent(_currentManipulatedObject.transform, false);
                }

                // The hand emulator takes over as the manipulated object. An owned temp object is
                // moved to _replacedTempObject so it is still destroyed later, and ownership is
                // cleared because the emulator is reused. A null pose value falls back to
                // HandPose.Ready.
                if (childInfo.HandPoseTracker != null)
                {
                    // Unity's bool conversion is false for a missing or destroyed transform, in
                    // which case the editor's transform is used as parent.
                    Transform parentL = ((bool)childInfo.HandEmulatorParentObject ? childInfo.HandEmulatorParentObject : _procedureEditor.transform);
                    if (_handEmulatorInstance == null)
                        _handEmulatorInstance = Instantiate(_handEmulatorPrefab);
                    _handEmulatorInstance.gameObject.SetActive(true);
                    _handEmulatorInstance.transform.SetParent(parentL, false);
                    _handEmulatorInstance.InNewEditorMode = true;
                    _handEmulatorInstance.ShowGrabPointDirect((HandPose)(childInfo.HandPoseTracker.Value ?? HandPose.Ready), childInfo.HandPoseRight);

                    if (_rememberToDestroyObject)
                        _replacedTempObject = _currentManipulatedObject;
                    _currentManipulatedObject = _handEmulatorInstance.gameObject;
                    _rememberToDestroyObject = false;

                    childInfo.HandPoseTracker.RefreshValue();
                    var poseNumber = childInfo.HandPoseTracker.Value ?? HandPose.Ready;
                    _handEmulatorInstance.GetComponent<HandEmulator>().UpdateHandPose((HandPose)poseNumber);
                }

                // The three highlight modes are exclusive, with the first match taking effect:
                // placement highlight, progress indicator, then socket outline. The highlighter is
                // added to the child but uses the manipulated object as its mesh root.
                if (childInfo.ShowHighlight)
                {
                    Debug.Log("Setting up highlight on " + _currentChildObject.name + _currentChildObject.transform.GetInstanceID());
                    var highlightSettings = _procedureEditor.CurrentLivePlayer.HighlightSettings;
                    _highlighter = _currentChildObject.AddComponent<Highlighter>();
                    _highlighter.SetupSimple(
                        new HighlightOverrideSettings { ShowHighlight = true, ShowPlacementIndicator = true },
                        useBoundsCenterAsHighlightIndicator: ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, _procedureEditor.CurrentLivePlayer));
                    _highlighter.SetMeshRoot(_currentManipulatedObject.transform);
                    _highlighter.SetupHighlightPlacementIndicator(highlightSettings, false);
                }
                else if (childInfo.ProgressHeightOffsetTracker != null)
                {
                    var highlightSettings = _procedureEditor.CurrentLivePlayer.HighlightSettings;
                    _highlighter = _currentChildObject.AddComponent<Highlighter>();
                    _highlighter.SetupSimple(
                        new HighlightOverrideSettings { ShowHighlight = true, ShowProgressIndicator = true },
                        childInfo.HighlightOffsetTracker?.Value as Vector3?,
                        useBoundsCenterAsHighlightIndicator: ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, _procedureEditor.CurrentLivePlayer));
                    // A tracked icon overrides the fixed custom icon, and a null tracked value
                    // falls back to Check.
                    var icon = childInfo.ProgressCustomIcon;
                    if (childInfo.ProgressIconTracker != null)
                        icon = (ProgressIndicatorIcon?)childInfo.ProgressIconTracker.Value ?? ProgressIndicatorIcon.Check;

                    _highlighter.SetMeshRoot(_currentManipulatedObject.transform);
                    // Null tracker values fall back to a zero offset and a 0.2 height, the same
                    // default used by UpdateGizmo, GetDefaultValue and OnProgressDragBegin.
                    _highlighter.SetupHighlightProgressIndicator(highlightSettings,
                        childInfo.ProgressOffsetTracker?.Value as Vector3? ?? Vector3.zero,
                        (float?)childInfo.ProgressHeightOffsetTracker.Value ?? 0.2f,
                        icon,
                        childInfo.UseSocketParent ? _currentManipulatedObject.transform : null
                        );
                    _highlighter.EnableRegular(highlightSettings);
                    _highlighter.UpdateProgressIndicatorDisplay(true, false);
                }
                else if (childInfo.ShowAsOutline)
                {
                    var highlightSettings = _procedureEditor.CurrentLivePlayer.HighlightSettings;
                    _highlighter = _currentChildObject.AddComponent<Highlighter>();
                    _highlighter.SetupSimple(
                        new HighlightOverrideSettings { ShowHighlightSocket = true, ShowThroughGeometry = true },
                        useBoundsCenterAsHighlightIndicator: ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, _procedureEditor.CurrentLivePlayer));
                    _highlighter.SetMeshRoot(_currentManipulatedObject.transform);
                    _highlighter.SetupSocket(highlightSettings, _currentChildObject.transform);
                    _highlighter.EnableSocket();
                }

                // For hand poses, the stored position and rotation are inverted before being
                // shown. Example: position (0,0,1) with rotation (0,90,0) gives invRot (0,270,0)
                // and invPos (1,0,0). UpdateFieldsWithObjectChange inverts again when writing
                // back, so values round-trip.
                bool invertedPosRot = false;
                Vector3 invPos = Vector3.zero, invRot = Vector3.zero;
                if (childInfo.HandPoseTracker != null && childInfo.PositionTracker != null && childInfo.RotationTracker != null)
                {
                    childInfo.PositionTracker.RefreshValue();
                    childInfo.RotationTracker.RefreshValue();
                    InvertPosRot(
                        childInfo.PositionTracker.Value as Vector3? ?? Vector3.zero,
                        childInfo.RotationTracker.Value as Vector3? ?? Vector3.zero,
                        out invPos, out invRot
                    );
                    invertedPosRot = true;
                }

                // Position source priority: the position tracker, else axis times distance, e.g.
                // axis (0,1,0) with distance 0.5 gives (0,0.5,0), else a box collider built from
                // the tracked bounds, with a unit box at the origin as fallback.
                if (childInfo.PositionTracker != null)
                {
                    childInfo.PositionTracker.RefreshValue();
                    _currentChildObject.transform.localPosition = invertedPosRot ? invPos : (childInfo.PositionTracker.Value as Vector3? ?? Vector3.zero);
                }
                else if (childInfo.AxisTracker != null && childInfo.DistanceTracker != null)
                {
                    childInfo.AxisTracker.RefreshValue();
                    childInfo.DistanceTracker.RefreshValue();
                    _currentChildObject.transform.localPosition = (childInfo.AxisTracker.Value as Vector3? ?? Vector3.zero)
                        * (childInfo.DistanceTracker.Value as float? ?? 0);
                }
                else if (childInfo.BoundsTracker != null)
                {
                    childInfo.BoundsTracker.RefreshValue();
                    var bounds = childInfo.BoundsTracker.Value as Bounds? ?? new Bounds(Vector3.zero, Vector3.one);
                    var boundsCollider = _currentChildObject.AddComponent<BoxCollider>();
                    boundsCollider.center = bounds.center;
                    boundsCollider.size = bounds.size;
                }

                // Rotation is optionally inverted, and with an override reference it is
                // re-expressed in the child's parent space as inverse(parentRotation) * reference
                // * stored. In that case the socket outline shows only while the tracker has a
                // value, which relies on a highlighter having been created above.
                if (childInfo.RotationTracker != null)
                {
                    childInfo.RotationTracker.RefreshValue();
                    Vector3 rotation = childInfo.RotationTracker.Value as Vector3? ?? Vector3.zero;
                    Quaternion quaternion = Quaternion.Euler(rotation);
                    if (childInfo.SimpleInvertedRotation)
                    {
                        quaternion = Quaternion.Inverse(quaternion);
                        rotation = quaternion.eulerAngles;
                    }

                    if (childInfo.OverrideRotationReference != null)
                    {
                        quaternion = Quaternion.Inverse(_currentChildObject.transform.parent?.rotation ?? Quaternion.identity) * childInfo.OverrideRotationReference.rotation * quaternion;
                        rotation = quaternion.eulerAngles;
                        if (childInfo.RotationTracker.Value == null)
                        {
                            _highlighter.DisableSocket();
                        }
                        else
                        {
                            _highlighter.EnableSocket();
                        }
                    }

                    // When hand-pose inversion ran above, its inverted rotation replaces the
                    // converted value.
                    _currentChildObject.transform.localEulerAngles = invertedPosRot ? invRot : rotation;
                }

                // A scale tracker sets the child's local scale, with (1,1,1) as default; otherwise
                // a collider-size tracker adds a box collider, with a 0.15 cube as default.
                if (childInfo.ScaleTracker != null)
                {
                    childInfo.ScaleTracker.RefreshValue();
                    var scale = childInfo.ScaleTracker.Value as Vector3? ?? Vector3.one;
                    _currentChildObject.transform.localScale = scale;
                }
                else if (childInfo.ColliderSizeTracker != null)
                {
                    childInfo.ColliderSizeTracker.RefreshValue();
                    var boundsCollider = _currentChildObject.AddComponent<BoxCollider>();
                    boundsCollider.size = childInfo.ColliderSizeTracker.Value as Vector3? ?? 0.15f * Vector3.one;
                }

                // The sync flags copy the child's world pose onto the main object, so the main
                // object follows the child; OnGizmoDragUpdate repeats this while the child is
                // dragged.
                if (childInfo.KeepPositionInSync)
                {
                    _currentManipulatedObject.transform.position = _currentChildObject.transform.position;
                }

                if (childInfo.KeepRotationInSync)
                {
                    _currentManipulatedObject.transform.rotation = _currentChildObject.transform.rotation;
                }
            }

            // Callers pass false when start values must be captured before any gizmo is placed.
            if (updateGizmo)
                UpdateGizmo();
        }

        /// <summary>
        /// Animates the progress indicator every frame using duration d, from the tracker or else
        /// the child's default. The value Clamp01(Repeat(t, 2d)/d - 0.5) repeats every 2d. Example
        /// d = 2: it is 0 up to 1 s, rises linearly to 1 at 3 s, holds until 4 s, then starts over.
        /// </summary>
        private void Update()
        {
            if (_highlighter != null)
            {
                var ci = _trackerInfo?.ChildInfo;
                if (ci.ProgressHeightOffsetTracker != null)
                {
                    //Progress indicator
                    float durationSeconds = (float?)_trackerInfo?.ChildInfo?.ProgressDurationTracker?.Value ?? ci.ProgressDefaultDuration;
                    if (_highlighter != null)
                    {
                        _highlighter.UpdateProgressIndicator(Mathf.Clamp01(Mathf.Repeat(Time.time, durationSeconds * 2) / durationSeconds - 0.5f));
                    }
                }
            }
        }

        // GetDefaultValue is called from JsonEditorManager if the tracker type is not of primitive type,
        // when the object inside the slot/panel/"button" is right clicked and
        // reset in context menu is selected
        public object GetDefaultValue(TypeInstanceTracker tracker)
        {
            // Check critical trackers that are only found on the child tracking object
            object result = GetDefaultValue(tracker, _trackerInfo?.ChildInfo, _currentChildObject);
            // Child trackers are checked first. The LocalId and colour fallbacks below do not
            // depend on the info, so this first pass already returns them even when there is no
            // child.
            if (result != null) return result;

            // Check trackers that are only found on the main tracking object
            result = GetDefaultValue(tracker, _trackerInfo, _currentManipulatedObject);
            return result;
        }

        /// <summary>
        /// Returns a reset value for a tracker. Position, rotation and scale trackers get zero when
        /// they are relative, and otherwise the object's current local value, with float trackers
        /// using the x component. An override rotation reference converts the main rotation into
        /// reference space. Null means no default is known.
        /// </summary>
        private object GetDefaultValue(TypeInstanceTracker tracker, TrackerInfo info, GameObject currentlyManipulated)
        {
            if (currentlyManipulated != null && info != null)
            {
                if (info.PositionTracker == tracker)
                {
                    // A null or missing relative flag counts as false, so the current transform
                    // value is used.
                    if ((bool)(info.PositionRelativeTracker?.Value ?? false))
                    {
                        return Vector3.zero;
                    }
                    else
                    {
                        return currentlyManipulated.transform.localPosition;
                    }
                }

                if (info.RotationTracker == tracker)
                {
                    if ((bool)(info.RotationRelativeTracker?.Value ?? false))
                    {
                        if (tracker.DisplayType == typeof(Vector3))
                        {
                            return Vector3.zero;
                        }
                        else if (tracker.DisplayType == typeof(float))
                        {
                            return 0f;
                        }
                    }
                    else if (info.OverrideRotationReference != null)
                    {
                        var val = info.MainRotationTracker?.Value as Vector3? ?? Vector3.zero;
                        var targetRot = Editor.CurrentLivePlayer.ReferenceManager.GetGameObject(
                            info.RotationTargetTracker?.Value as string, false
                         )?.transform.rotation ?? Quaternion.identity;
                        // Expresses the main rotation, applied on top of the target's world
                        // rotation, relative to the override reference. This is the conversion
                        // UpdateRotationWithObjectChange applies to dragged values.
                        return (Quaternion.Inverse(info.OverrideRotationReference.rotation) * targetRot * Quaternion.Euler(val)).eulerAngles;
                    }
                    else
                    {
                        if (tracker.DisplayType == typeof(Vector3))
                        {
                            return currentlyManipulated.transform.localEulerAngles;
                        }
                        else if (tracker.DisplayType == typeof(float))
                        {
                            return currentlyManipulated.transform.localEulerAngles.x;
                        }
                    }
                }

                if (info.ScaleTracker == tracker)
                {
                    if ((bool)(info.ScaleRelativeTracker?.Value ?? false))
                    {
                        if (tracker.DisplayType == typeof(Vector3))
                        {
                            return Vector3.zero;
                        }
                        else if (tracker.DisplayType == typeof(float))
                        {
                            return 0f;
                        }
                    }
                    else
                    {
                        if (tracker.DisplayType == typeof(Vector3))
                        {
                            return currentlyManipulated.transform.localScale;
                        }
                        else if (tracker.DisplayType == typeof(float))
                        {
                            return currentlyManipulated.transform.localScale.x;
                        }
                    }
                }

                // A resolvable rotation target gives the 0.15 cube transformed by this component's
                // own transform; otherwise the plain 0.15 cube is returned.
                if (tracker.LocalId == "SocketSize")
                {
                    return Editor.CurrentLivePlayer.ReferenceManager.GetGameObject(info.RotationTargetTracker?.Value as string, false) != null ?
                        transform.TransformVector(Vector3.one * 0.15f) :
                        Vector3.one * 0.15f;
                }

                if (info.ProgressHeightOffsetTracker == tracker)
                {
                    return 0.2f;
                }
            }

            // Fixed defaults by field name; these apply even when nothing is being manipulated.
            if (tracker.LocalId == "Speed")
                return 1f;
            else if (tracker.LocalId == "DeadZoneDuration")
                return 0.25f;
            else if (tracker.LocalId == "SortingOrder")
                return 3001;
            else if (tracker.LocalId == "OverrideAspectRatio")
            {
                return new Vector2(1f, 1f);
            }

            // Colour fields reset to opaque white.
            if (tracker.DisplayType == typeof(Color))
                return Color.white;
            if (tracker.DisplayType == typeof(Color32))
                return new Color32(255, 255, 255, 255);

            return null;
        }

        /// <summary>
        /// Inverts a rigid transform: the inverse rotation, and the position rotated by it and
        /// negated. Applying it twice gives back the original pose, up to how the Euler angles are
        /// written.
        /// </summary>
        private static void InvertPosRot(Vector3 pos, Vector3 rot, out Vector3 invPos, out Vector3 invRot)
        {
            var invRotation = Quaternion.Inverse(Quaternion.Euler(rot));
            invRot = invRotation.eulerAngles;
            invPos = -(invRotation * pos);
        }

        private GameObject SetupTempObject(string name, TrackerInfo ti)
        {
            var go = new GameObject(name);
            var t = go.transform;

            t.SetParent(_procedureEditor.CurrentLivePlayer.ProcedureHelpersParent, false);

            if (ti.PositionTracker != null)
            {
                ti.PositionTracker.RefreshValue();
                t.localPosition = ti.PositionTracker.Value as Vector3? ?? Vector3.zero;
            }
            if (ti.RotationTracker != null)
            {
                ti.RotationTracker.RefreshValue();
                var val = ti.RotationTracker.Value as Vector3? ?? Vector3.zero;
                if (ti.SimpleInvertedRotation)
                {
                    val = Quaternion.Inverse(Quaternion.Euler(val)).eulerAngles;
                }
                t.localEulerAngles = val;
            }
            if (ti.ScaleTracker != null)
            {
                ti.ScaleTracker.RefreshValue();
                if (ti.ScaleTracker.DisplayType == typeof(float))
                {
                    t.localScale = (float)(ti.ScaleTracker.Value ?? 1f) * Vector3.one;
                    return go;
                }
                t.localScale = ti.ScaleTracker.Value as Vector3? ?? Vector3.one;
            }

            return go;
        }

        /// <summary>
        /// Toggles the shared gizmo space and reapplies the gizmos; a tracker's ForceGizmoSpace
        /// still overrides this for universal gizmos.
        /// </summary>
        public void UpdateTransformSpace()
        {
            if (_transformSpace == GizmoSpace.Local)
            {
                _transformSpace = GizmoSpace.Global;
            }
            else
            {
                _transformSpace = GizmoSpace.Local;
            }

            UpdateGizmo();
        }

        public void UpdateGizmo()
        {
            UpdateGizmo(_currentManipulatedObject, _currentChildObject);
        }

        /// <summary>
        /// Removes child gizmos when there is no child, and all main gizmos (plus hiding the hand
        /// emulator) when there is no main object. Otherwise it sets up the main gizmo, reduced to
        /// a marker when a child exists, and an optional collider gizmo. The child then gets either
        /// a progress gizmo or its own transform gizmo.
        /// </summary>
        private void UpdateGizmo(GameObject mainGo, GameObject childGo)
        {
            if (childGo == null)
            {
                CleanupGizmo(ref _childGizmo);
                CleanupGizmo(ref _childColliderGizmo);
                CleanupGizmo(ref _progressGizmo);
            }

            if (mainGo == null)
            {
                CleanupGizmo(ref _transformGizmo);
                CleanupGizmo(ref _colliderGizmo);

                if (_handEmulatorInstance != null)
                {
                    _handEmulatorInstance.gameObject.SetActive(false);
                }
                return;
            }

            SetupGizmo(ref _transformGizmo, ref _colliderGizmo, mainGo,
                _trackerInfo, OnGizmoDragBegin, OnGizmoDragEnd, OnGizmoDragUpdate, childGo != null);

            // _colliderGizmo is also the box collider gizmo that SetupGizmo creates from a
            // collider size or bounds, so an existing one is reused here and only retargeted.
            if (_trackerInfo.ColliderTracker != null)
            {
                if (_colliderGizmo == null)
                {
                    _colliderGizmo = MonoSingleton<RTGizmosEngine>.Get.CreateGizmo();
                    _colliderGizmo.PreDragBegin += OnColliderGizmoDragBegin;
                    _colliderGizmo.PreDragEnd += OnColliderGizmoDragEnd;
                    _colliderGizmo.PostDragUpdate += OnGizmoDragUpdate;
                    SetColliderGizmoHandleSettings(_colliderGizmo, _trackerInfo);
                }
                SetColliderGizmoTargetSettings(_colliderGizmo, _trackerInfo);
            }


            if (childGo != null)
            {
                Debug.Log("Progress ChildGo != null");
                var childInfo = _trackerInfo.ChildInfo;

                var progressIndicator = _highlighter?.GetHighlightProgressIndicator();
                if (progressIndicator != null)
                {
                    // While the indicator is being dragged, the tracker value is not pushed back
                    // onto it, so the drag is not reset.
                    if (!_draggingProgressIndicator)
                    {
                        childInfo.ProgressHeightOffsetTracker.RefreshValue();
                        progressIndicator.SetHeightOffset(childInfo.ProgressHeightOffsetTracker.Value as float? ?? 0.2f);
                    }
                    if (childInfo.ProgressIconTracker != null)
                    {
                        childInfo.ProgressIconTracker.RefreshValue();
                        progressIndicator.SetIcon((ProgressIndicatorIcon?)childInfo.ProgressIconTracker.Value ?? ProgressIndicatorIcon.Check);
                    }
                    if (!_draggingProgressIndicator)
                    {
                        // Because the progress indicator can become detached when it is used as a parent for another object we need to redraw it again after the drag,
                        // otherwise the progress indicator wouldn't update when the main gameobject is resized.
                        _highlighter.DrawHighlights();
                    }

                    SetupProgressGizmo(ref _progressGizmo, progressIndicator.gameObject, childInfo,
                        OnProgressDragBegin, OnProgressDragEnd);
                }
                else
                {
                    SetupGizmo(ref _childGizmo, ref _childColliderGizmo, childGo, childInfo,
                        OnChildGizmoDragBegin, OnChildGizmoDragEnd, OnGizmoDragUpdate, false);
                }
            }
        }

        /// <summary>
        /// Shared post-drag-update handler for every gizmo. It suppresses autosave, enforces
        /// uniform scale, and writes the change through the tracker of whichever gizmo is dragged,
        /// checked in the order main collider, child collider, progress indicator, child, and
        /// finally main transform.
        /// </summary>
        private void OnGizmoDragUpdate(RTG.Gizmo gizmo, int handleid)
        {
            _procedureEditor.SuppressAutoSave();
            // Handles other than the X and Y caps and sliders, such as the mid scale cap, fall
            // through to the Z axis.
            if (gizmo.DragInfo.DragChannel == GizmoDragChannel.Scale) // This should only be needed when we are scaling
            {
                // If we are scaling on one axis and the ratio is enforced then adjust the other axis based on the axis we scaled on
                if (_xPosHandles.Contains(handleid)) EnforceUniformScale(Axis.X);
                else if (_yPosHandles.Contains(handleid)) EnforceUniformScale(Axis.Y);
                else EnforceUniformScale(Axis.Z);
            }

            if (_colliderGizmo != null && _colliderGizmo.IsDragged)
            {
                UpdateFieldsWithColliderChange(_trackerInfo, gizmo, _startDragColliderValue, true);
            }
            else if (_childColliderGizmo != null && _childColliderGizmo.IsDragged)
            {
                var boxColliderGizmo = gizmo?.GetFirstBehaviourOfType<BoxColliderGizmo3D>();
                if (boxColliderGizmo != null)
                {
                    if (_trackerInfo?.ChildInfo?.ColliderSizeTracker != null)
                    {
                        // With a collider-size tracker, the post-set hook is muted for these
                        // writes; the counter is restored in finally even if the write throws.
                        _noPostSetAction++;
                        try
                        {
                            UpdateFieldsWithBoxColliderChange(_trackerInfo?.ChildInfo, gizmo, _startDragColliderValue, false, true);
                        }
                        catch (Exception ex) { Debug.LogError("Failed to record and set " + ex); }
                        finally { _noPostSetAction--; }
                    }
                    else
                    {
                        UpdateFieldsWithBoxColliderChange(_trackerInfo?.ChildInfo, gizmo, _startDragColliderValue, false, true);
                    }
                }
                else
                {
                    UpdateFieldsWithBoxColliderChange(_trackerInfo?.ChildInfo, gizmo, _startDragColliderValue, false, true);
                }
            }
            else if (_progressGizmo != null && _progressGizmo.Gizmo.IsDragged)
            {
                // Example: start height 0.2 and an indicator moved 0.05 up since drag start gives
                // 0.25, recorded without a refresh.
                var progVal = new TransformValueSet(_highlighter.GetHighlightProgressIndicator().transform, true);
                var dragDiff = progVal.GetRelativeSet(_startChildDragTransformValue);
                var newVal = _progressDragStartValue + dragDiff.Pos.y;
                var progressHeightTracker = _trackerInfo?.ChildInfo?.ProgressHeightOffsetTracker;
                progressHeightTracker.RefreshValue();
                _setActionAggregator.AggregateSetAction(progressHeightTracker, newVal);
                RecordSetWithoutRefresh(progressHeightTracker, newVal);
            }
            else if (_childGizmo != null && _childGizmo.Gizmo.IsDragged)
            {
                var childInfo = _trackerInfo?.ChildInfo;
                UpdateFieldsWithObjectChange(_currentChildObject, childInfo, gizmo, _startChildDragTransformValue, childInfo.HandPoseTracker != null, false, true);
                if (childInfo.KeepPositionInSync)
                {
                    _currentManipulatedObject.transform.position = _currentChildObject.transform.position;
                }

                if (childInfo.KeepRotationInSync)
                {
                    _currentManipulatedObject.transform.rotation = _currentChildObject.transform.rotation;
                }
            }
            else
            {
                UpdateFieldsWithObjectChange(_currentManipulatedObject, _trackerInfo, gizmo, _startDragTransformValue, false, false, true);
                // Other helper objects under the helpers parent, except the gizmo-named ones,
                // follow the main object's local position and rotation while it is dragged; this
                // only runs when the parent has more than one child.
                if (_procedureEditor.CurrentLivePlayer.ProcedureHelpersParent.childCount > 1)
                {
                    foreach (Transform t in _procedureEditor.CurrentLivePlayer.ProcedureHelpersParent)
                    {
                        if (!IsGizmoObject(t))
                        {
                            t.localPosition = _currentManipulatedObject.transform.localPosition;
                            t.localRotation = _currentManipulatedObject.transform.localRotation;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the progress move gizmo once, in global space with only the Y handles visible,
        /// and subscribes its callbacks at that point only, so they are never added twice. An
        /// existing gizmo keeps its original target, which works because UpdateContext removes it
        /// whenever the child is rebuilt.
        /// </summary>
        private void SetupProgressGizmo(ref ObjectTransformGizmo progressGizmo, GameObject progressGo, TrackerInfo childInfo, GizmoPreDragBeginHandler onProgressGizmoDragBegin, GizmoPreDragEndHandler onGizmoDragEnd)
        {
            if (progressGizmo == null)
            {
                Debug.Log("Creating new progressGizmo");
                progressGizmo = MonoSingleton<RTGizmosEngine>.Get.CreateObjectMoveGizmo();
                progressGizmo.SetTargetObject(progressGo);
                progressGizmo.SetTransformSpace(GizmoSpace.Global);
                progressGizmo.SetTransformPivot(GizmoObjectTransformPivot.ObjectCenterPivot);
                SetHandleVisibility(progressGizmo.Gizmo, false, _zPosHandles);
                SetHandleVisibility(progressGizmo.Gizmo, false, _xPosHandles);
                SetHandleVisibility(progressGizmo.Gizmo, true, _yPosHandles);
                progressGizmo.Gizmo.PreDragBegin += onProgressGizmoDragBegin;
                progressGizmo.Gizmo.PreDragEnd += onGizmoDragEnd;
                progressGizmo.Gizmo.PostDragUpdate += OnGizmoDragUpdate;
            }
            progressGizmo.SetEnabled(true);
        }

        /// <summary>
        /// Chooses a scale gizmo when ScaleOnly is set and a scale tracker exists, otherwise a
        /// universal gizmo. A gizmo of the wrong kind is removed and recreated. Drag callbacks are
        /// attached only when the gizmo is created here, so each gizmo gets them exactly once.
        /// markerOnly leaves only the camera rotation handle.
        /// </summary>
        private void SetupGizmo(ref ObjectTransformGizmo objectTransformGizmo, ref RTG.Gizmo colliderGizmo, GameObject go, TrackerInfo trackerInfo, GizmoPreDragBeginHandler onGizmoDragBegin, GizmoPreDragEndHandler onGizmoDragEnd, GizmoPostDragUpdateHandler onGizmoDragUpdate, bool markerOnly = false)
        {
            Type gizmoType = (trackerInfo.ScaleOnly && trackerInfo.ScaleTracker != null ? typeof(ScaleGizmo) : typeof(UniversalGizmo));
            bool createdWithCallbacks = false;

            if (gizmoType == typeof(UniversalGizmo))
            {
                if (objectTransformGizmo != null && objectTransformGizmo.Gizmo.UniversalGizmo == null)
                    CleanupGizmo(ref objectTransformGizmo);

                if (objectTransformGizmo == null)
                {
                    objectTransformGizmo = MonoSingleton<RTGizmosEngine>.Get.CreateObjectUniversalGizmo();
                    Debug.Log("Created universalGizmo for " + go.name);
                    createdWithCallbacks = true;
                }

                objectTransformGizmo.SetTargetObject(go);
                // A forced space overrides the shared toggle and is made permanent; the scale
                // gizmo branch always uses the shared space.
                objectTransformGizmo.SetTransformSpace(trackerInfo.ForceGizmoSpace ?? _transformSpace);
                if (trackerInfo.ForceGizmoSpace.HasValue)
                {
                    objectTransformGizmo.MakeTransformSpacePermanent();
                }
                objectTransformGizmo.Gizmo.UniversalGizmo.SetMvVertexSnapEnabled(false);
                objectTransformGizmo.SetTransformPivot(GizmoObjectTransformPivot.ObjectCenterPivot);
                SetTransformGizmoHandleSettings(objectTransformGizmo, go, trackerInfo, markerOnly);

                //Workaround to accurately detect mouse up for world sliders
                objectTransformGizmo.Gizmo.UniversalGizmo.SetRtMidCapHoverable(false);
            }
            else if (gizmoType == typeof(ScaleGizmo))
            {
                if (objectTransformGizmo != null && objectTransformGizmo.Gizmo.ScaleGizmo == null) // A difference which would require to recreate the gizmo while it is active shouldn't happen
                    CleanupGizmo(ref objectTransformGizmo);


                if (objectTransformGizmo == null) // This should hopefully ensure each gizmo is only registered once - Otherwise there could be a chance for conflicts and listeners to be called more than once!
                {
                    objectTransformGizmo = MonoSingleton<RTGizmosEngine>.Get.CreateObjectScaleGizmo();
                    Debug.Log("Created scaleGizmo for " + go.name);
                    createdWithCallbacks = true;
                }

                objectTransformGizmo.SetTargetObject(go);
                Debug.Log("Targeted " + go.name + " at pos " + go.transform.localPosition);
                objectTransformGizmo.SetTransformSpace(_transformSpace);
                objectTransformGizmo.SetTransformPivot(GizmoObjectTransformPivot.ObjectCenterPivot);
            }
            else
            {
                Debug.LogError("Unsupported gizmotype " + gizmoType);
                return;
            }

            // A collider size gives a box centred at the object's origin, defaulting to a 0.15
            // cube; otherwise tracked bounds give the centre and size, defaulting to a unit box at
            // the origin.
            if (trackerInfo.ColliderSizeTracker != null)
            {
                trackerInfo.ColliderSizeTracker.RefreshValue();
                Vector3 size = trackerInfo.ColliderSizeTracker.Value as Vector3? ?? Vector3.one * 0.15f;
                ColliderRenderer.RefreshColliderRenderers();
                UpdateBoxColliderGizmo(ref colliderGizmo, go, Vector3.zero, size, trackerInfo.ReadOnlyColliderSize);
            }
            else if (trackerInfo.BoundsTracker != null)
            {
                trackerInfo.BoundsTracker.RefreshValue();
                var bounds = trackerInfo.BoundsTracker.Value as Bounds? ?? new Bounds(Vector3.zero, Vector3.one);
                UpdateBoxColliderGizmo(ref colliderGizmo, go, bounds.center, bounds.size, trackerInfo.ReadOnlyColliderSize);
            }

            if (createdWithCallbacks)
            {
                objectTransformGizmo.Gizmo.PreDragBegin += onGizmoDragBegin;
                objectTransformGizmo.Gizmo.PreDragEnd += onGizmoDragEnd;
                objectTransformGizmo.Gizmo.PostDragUpdate += onGizmoDragUpdate;
            }
            objectTransformGizmo.SetEnabled(true);
        }

        /// <summary>
        /// Writes centre and size into the object's BoxCollider, which must exist; UpdateContext
        /// adds one to the child for these trackers. A read-only size is shown as the highlighted
        /// socket collider instead of a gizmo. A gizmo that already exists keeps its original
        /// target collider.
        /// </summary>
        private void UpdateBoxColliderGizmo(ref RTG.Gizmo colliderGizmo, GameObject go, Vector3 center, Vector3 size, bool readOnly)
        {
            var bc = go.GetComponent<BoxCollider>();
            bc.center = center;
            bc.size = size;

            if (readOnly)
            {
                Editor.SetHighlightedSocketCollider(bc);
            }
            else
            {
                if (colliderGizmo == null)
                {
                    Debug.Log("Creating colliderGizmo on " + go.name + go.GetInstanceID());
                    colliderGizmo = MonoSingleton<RTGizmosEngine>.Get.CreateGizmo();
                    var boxGizmo = colliderGizmo.AddBehaviour<BoxColliderGizmo3D>();
                    SynergyRTGSettings.SetLookAndFeel(boxGizmo);
                    boxGizmo.SetTargetCollider(bc);

                    colliderGizmo.PreDragBegin += OnColliderBoxDragBegin;
                    colliderGizmo.PreDragEnd += OnColliderBoxDragEnd;
                    colliderGizmo.PostDragUpdate += OnGizmoDragUpdate;

                    colliderGizmo.SetEnabled(true);
                }
            }
        }
        /// <summary>
        /// Hides every handle, then shows position handles when some position source exists and the
        /// collider size is not editable, and rotation handles when rotation is tracked. A custom
        /// filter can then refine the axes. The camera XY rotation handle is shown in every case.
        /// </summary>
        private static void SetTransformGizmoHandleSettings(ObjectTransformGizmo transformGizmo, GameObject go, TrackerInfo info, bool markerOnly)
        {
            var gizmo = transformGizmo.Gizmo;
            SetHandleVisibility(gizmo, false, _allHandles); //Necessary to reset the handles from the previous setting

            if (!(markerOnly))
            {
                SetHandleVisibility(gizmo, (info.ColliderSizeTracker == null || info.ReadOnlyColliderSize) && ((info.PositionTracker != null) || (info.AxisTracker != null && info.DistanceTracker != null)), _posHandles);
                SetHandleVisibility(gizmo, info.RotationTracker != null, _rotHandles);
                if (info.ShowHandleFunc != null)
                    CustomUpdateHandles(info, gizmo, info.MainTracker, info.ShowHandleFunc);

            }
            SetHandleVisibility(gizmo, true, GizmoHandleId.CamXYRotation);
        }

        /// <summary>
        /// Adds the look-and-feel behaviour matching the collider primitive; it is called only when
        /// the collider gizmo is first created.
        /// </summary>
        private void SetColliderGizmoHandleSettings(RTG.Gizmo colliderGizmo, TrackerInfo info)
        {
            switch (info.ColliderPrimitive)
            {
                case ColliderDescription.ColliderType.Box:
                    var boxGizmo = colliderGizmo.AddBehaviour<BoxColliderGizmo3D>();
                    SynergyRTGSettings.SetLookAndFeel(boxGizmo);
                    break;
                case ColliderDescription.ColliderType.Capsule:
                    var capGizmo = colliderGizmo.AddBehaviour<CapsuleColliderGizmo3D>();
                    SynergyRTGSettings.SetLookAndFeel(capGizmo);
                    break;
                case ColliderDescription.ColliderType.Sphere:
                    var sphGizmo = colliderGizmo.AddBehaviour<SphereColliderGizmo>();
                    SynergyRTGSettings.SetLookAndFeel(sphGizmo);
                    break;
            }

        }

        /// <summary>
        /// Points the behaviour for the current primitive at the matching collider component on
        /// ColliderObject; an unknown primitive is logged, and the gizmo is enabled either way.
        /// </summary>
        private void SetColliderGizmoTargetSettings(RTG.Gizmo colliderGizmo, TrackerInfo info)
        {
            var go = info.ColliderObject;
            switch (info.ColliderPrimitive)
            {
                case ColliderDescription.ColliderType.Box:
                    var box = go.GetComponent<BoxCollider>();
                    var boxGizmo = colliderGizmo.GetFirstBehaviourOfType<BoxColliderGizmo3D>();
                    boxGizmo.SetTargetCollider(box);
                    break;
                case ColliderDescription.ColliderType.Capsule:
                    var cap = go.GetComponent<CapsuleCollider>();
                    var capGizmo = colliderGizmo.GetFirstBehaviourOfType<CapsuleColliderGizmo3D>();
                    capGizmo.SetTargetCollider(cap);
                    break;
                case ColliderDescription.ColliderType.Sphere:
                    var sph = go.GetComponent<SphereCollider>();
                    var sphGizmo = colliderGizmo.GetFirstBehaviourOfType<SphereColliderGizmo>();
                    sphGizmo.SetTargetCollider(sph);
                    break;
                default:
                    Debug.Log("Exit with type " + info.ColliderPrimitive);
                    break;
            }

            colliderGizmo.SetEnabled(true);
        }

        private void CleanupGizmos()
        {
            Debug.Log("Cleaning up gizmos");
            CleanupGizmo(ref _childGizmo);
            CleanupGizmo(ref _childColliderGizmo);
            CleanupGizmo(ref _progressGizmo);
            CleanupGizmo(ref _transformGizmo);
            CleanupGizmo(ref _colliderGizmo);
        }

        /// <summary>
        /// Nulling the reference makes the next setup create a fresh gizmo with fresh callbacks.
        /// </summary>
        private void CleanupGizmo(ref RTG.Gizmo gizmo)
        {
            if (gizmo != null)
            {
                MonoSingleton<RTGizmosEngine>.Get.RemoveGizmo(gizmo);
                gizmo = null;
            }
        }

        private void CleanupGizmo(ref ObjectTransformGizmo gizmo)
        {
            if (gizmo != null)
            {
                MonoSingleton<RTGizmosEngine>.Get.RemoveGizmo(gizmo.Gizmo);
                gizmo = null;
            }
        }

        /// <summary>
        /// Applies an edited collider field to the scene through the tracker info's delegate, once
        /// the edited localId has been found among the collider tracker's children. A change to
        /// "Type" also updates the stored primitive.
        /// </summary>
        private void UpdateColliderComponent(TrackerInfo info, GameObject colliderCenterObject, RTG.Gizmo colliderGizmo, string localId, object newValue)
        {
            if (info?.ColliderTracker == null)
            {
                Debug.Log("Skipping updatecollidercomponent because null ColliderTracker");
                return;
            }
            var targetTracker = info.ColliderTracker.FindChildNamed(localId);
            if (targetTracker == null)
            {
                Debug.Log("ColliderTracker " + info.ColliderTracker + " does not contain child named " + localId);
                return;
            }

            info.UpdateComponentColliderFunc(info, targetTracker, colliderGizmo, info.ColliderObject, colliderCenterObject, newValue);

            if (targetTracker.LocalId == "Type")
            {
                info.ColliderPrimitive = (ColliderDescription.ColliderType)newValue;
                Debug.Log("Updated info to type " + info.ColliderPrimitive);
            }
            colliderGizmo.SetEnabled(true);
        }

        /// <summary>
        /// Gives per-axis masks for the position, rotation and scale handles, where a zero
        /// component hides that axis.
        /// </summary>
        public delegate void HandleFilter(TrackerInfo tInfo, TypeInstanceTracker tracker, out Vector3 posFilter, out Vector3 rotFilter, out Vector3 scaleFilter);
        /// <summary>
        /// Example: posFilter (1,0,1) shows the X and Z position handles and hides Y. Scale is
        /// shown if any component is nonzero. The position double sliders are not touched, so they
        /// keep what SetTransformGizmoHandleSettings set.
        /// </summary>
        private static void CustomUpdateHandles(TrackerInfo tInfo, RTG.Gizmo gizmo, TypeInstanceTracker mainTracker, HandleFilter showHandleFunc)
        {
            showHandleFunc(tInfo, mainTracker, out Vector3 posFilter, out Vector3 rotFilter, out Vector3 scaleFilter);

            SetHandleVisibility(gizmo, !(posFilter[0] == 0), _xPosHandles);
            SetHandleVisibility(gizmo, !(posFilter[1] == 0), _yPosHandles);
            SetHandleVisibility(gizmo, !(posFilter[2] == 0), _zPosHandles);
            SetHandleVisibility(gizmo, !(rotFilter[0] == 0), GizmoHandleId.XRotationSlider);
            SetHandleVisibility(gizmo, !(rotFilter[1] == 0), GizmoHandleId.YRotationSlider);
            SetHandleVisibility(gizmo, !(rotFilter[2] == 0), GizmoHandleId.ZRotationSlider);
            SetHandleVisibility(gizmo, scaleFilter != Vector3.zero, _scaleHandles);
        }

        /// <summary>
        /// Ids with no matching handle on the gizmo are skipped.
        /// </summary>
        private static void SetHandleVisibility(RTG.Gizmo gizmo, bool show, params int[] handles)
        {
            foreach (int handle in handles)
            {
                var h = gizmo.GetHandleById_SystemCall(handle);
                if (h != null)
                {
                    h.SetVisible(show);
                }
            }
        }

        /// <summary>
        /// Delegates stored on TrackerInfo that push an edited value into the scene; the transform
        /// form gets null for every component that did not change.
        /// </summary>
        public delegate void UpdateComponentTransformFunc(TrackerInfo tInfo, TypeInstanceTracker tracker, Vector3? newPosition, Vector3? newEulerAngles, Vector3? newLocalScale, GameObject movedObject);
        public delegate void UpdateComponentColliderFunc(TrackerInfo mainTracker, TypeInstanceTracker valueTracker, RTG.Gizmo colliderGizmo, GameObject colliderObject, GameObject colliderCenterObject, object newValue);


        /// <summary>
        /// The snapshot is null when nothing is manipulated, and relative values are then computed
        /// against null.
        /// </summary>
        private void OnGizmoDragBegin(RTG.Gizmo gizmo, int handleId)
        {
            _startDragTransformValue = _currentManipulatedObject != null ? new TransformValueSet(_currentManipulatedObject.transform, false) : null;
        }

        /// <summary>
        /// Writes the final transform with refresh and aggregation, then lets the aggregator roll
        /// back and perform the set actions gathered during the drag.
        /// </summary>
        private void OnGizmoDragEnd(RTG.Gizmo gizmo, int handleId)
        {
            if (_currentManipulatedObject == null)
            {
                return;
            }

            UpdateFieldsWithObjectChange(_currentManipulatedObject, _trackerInfo, gizmo, _startDragTransformValue, false, true, true);

            //TimelineObject object selected
            if (int.TryParse(_selectionLocalId, out _))
            {
                // For a numeric local id, such as "3", the trackers re-read their values after the
                // aggregated actions are replayed.
                _setActionAggregator.RollBackAndPerformAggregatedSetActions();
                _trackerInfo.MainTracker?.RefreshValue();
                _trackerInfo.PositionTracker?.RefreshValue();
                _trackerInfo.RotationTracker?.RefreshValue();
                _trackerInfo.ScaleTracker?.RefreshValue();
            }
            else
                _setActionAggregator.RollBackAndPerformAggregatedSetActions();
        }

        /// <summary>
        /// Captures the indicator's pose and the starting height (default 0.2), and disables the
        /// highlighter component for the duration of the drag. Without an indicator, dragging is
        /// marked as off.
        /// </summary>
        private void OnProgressDragBegin(RTG.Gizmo gizmo, int handleid)
        {
            var progressIndicator = _highlighter?.GetHighlightProgressIndicator();
            if (progressIndicator != null)
            {
                _startChildDragTransformValue = new TransformValueSet(_highlighter.GetHighlightProgressIndicator().transform, true);
                _highlighter.enabled = false;
                _draggingProgressIndicator = true;
                _progressDragStartValue = _trackerInfo?.ChildInfo?.ProgressHeightOffsetTracker.Value as float? ?? 0.2f;
            }
            else
            {
                _startChildDragTransformValue = null;
                _draggingProgressIndicator = false;
            }
        }

        /// <summary>
        /// Only a move (Offset channel) is written back: the final height is aggregated and
        /// recorded without refresh, then the aggregated actions are replayed with refresh
        /// suppressed. The highlighter is re-enabled before that.
        /// </summary>
        private void OnProgressDragEnd(RTG.Gizmo gizmo, int handleId)
        {
            _draggingProgressIndicator = false;
            var progressIndicator = _highlighter?.GetHighlightProgressIndicator();
            if (progressIndicator == null)
            {
                return;
            }
            var p = new TransformValueSet(_highlighter.GetHighlightProgressIndicator().transform, true);
            _highlighter.enabled = true;
            var dragDiff = p.GetRelativeSet(_startChildDragTransformValue);
            if (gizmo.DragInfo.DragChannel == GizmoDragChannel.Offset)
            {
                var progressTracker = _trackerInfo?.ChildInfo?.ProgressHeightOffsetTracker;
                if (progressTracker != null)
                {
                    var newValue = _progressDragStartValue + dragDiff.Pos.y;

                    progressTracker.RefreshValue();
                    _setActionAggregator.AggregateSetAction(progressTracker, newValue);
                    RecordSetWithoutRefresh(progressTracker, newValue);

                    _noRefresh++;
                    try
                    {
                        _setActionAggregator.RollBackAndPerformAggregatedSetActions();
                    }
                    catch (Exception ex) { Debug.LogException(ex); }
                    finally { _noRefresh--; }
                }
            }
        }

        /// <summary>
        /// Snapshot of the child's transform for the relative values computed during the child
        /// drag.
        /// </summary>
        private void OnChildGizmoDragBegin(RTG.Gizmo gizmo, int handleId)
        {
            _startChildDragTransformValue = _currentChildObject != null ? new TransformValueSet(_currentChildObject.transform, false) : null;
        }

        /// <summary>
        /// Writes the child's final transform, inverting it for hand poses, then replays the
        /// aggregated set actions.
        /// </summary>
        private void OnChildGizmoDragEnd(RTG.Gizmo gizmo, int handleId)
        {
            if (_currentChildObject == null)
            {
                return;
            }
            var childInfo = _trackerInfo.ChildInfo;
            UpdateFieldsWithObjectChange(_currentChildObject, childInfo, gizmo, _startChildDragTransformValue, childInfo.HandPoseTracker != null, true, true);
            _setActionAggregator.RollBackAndPerformAggregatedSetActions();
        }

        /// <summary>
        /// Snapshots the collider on ColliderObject by its kind; other collider kinds leave the
        /// previous snapshot in place.
        /// </summary>
        private void OnColliderGizmoDragBegin(RTG.Gizmo gizmo, int handleId)
        {
            if (_currentManipulatedObject != null)
            {
                var col = _trackerInfo.ColliderObject.GetComponent<Collider>();
                switch (col)
                {
                    case BoxCollider box:
                        _startDragColliderValue = new ColliderValueSet(box);
                        break;
                    case SphereCollider sphere:
                        _startDragColliderValue = new ColliderValueSet(sphere);
                        break;
                    case CapsuleCollider capsule:
                        _startDragColliderValue = new ColliderValueSet(capsule);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                _startDragColliderValue = null;
            }
        }

        /// <summary>
        /// Writes the final collider values through the tracker delegate, then replays the
        /// aggregated actions; nothing is written without a main or collider object.
        /// </summary>
        private void OnColliderGizmoDragEnd(RTG.Gizmo gizmo, int handleId)
        {
            if (_currentManipulatedObject == null || _trackerInfo.ColliderObject == null)
            {
                return;
            }

            UpdateFieldsWithColliderChange(_trackerInfo, gizmo, _startDragColliderValue, true);
            _setActionAggregator.RollBackAndPerformAggregatedSetActions();
        }

        /// <summary>
        /// Snapshot of the child's box collider for comparison at drag end.
        /// </summary>
        private void OnColliderBoxDragBegin(RTG.Gizmo gizmo, int handleId)
        {
            if (_currentChildObject != null)
            {
                var col = _currentChildObject.GetComponent<BoxCollider>();
                if (col != null)
                {
                    _startDragColliderValue = new ColliderValueSet(col);
                }
            }
        }

        /// <summary>
        /// Writes the child box collider's final centre and size without refresh, then replays the
        /// aggregated actions.
        /// </summary>
        private void OnColliderBoxDragEnd(RTG.Gizmo gizmo, int handleId)
        {
            if (_currentChildObject == null)
            {
                return;
            }
            UpdateFieldsWithBoxColliderChange(_trackerInfo?.ChildInfo, gizmo, _startDragColliderValue, false, true);
            _setActionAggregator.RollBackAndPerformAggregatedSetActions();
        }

        /// <summary>
        /// Records and performs a set with refresh suppressed. Failures are logged and swallowed,
        /// and the counter is restored in finally. chainToPrevious is passed on, so paired writes
        /// can be recorded as one step.
        /// </summary>
        private void RecordSetWithoutRefresh(TypeInstanceTracker tracker, object newVal, bool chainToPrevious = false)
        {
            _noRefresh++;
            try
            {
                tracker.RecordAndPerformSetAction(newVal, chainToPrevious);
            }
            catch (Exception ex) { Debug.LogError("Failed to record and set " + ex); }
            finally { _noRefresh--; }
        }

        /// <summary>
        /// Passes newValue only in the slot matching the edited localId (Position, Rotation or
        /// Scale), with null in the other two; the cast expects a boxed Vector3.
        /// </summary>
        private void UpdateComponent(TrackerInfo info, GameObject manipulatedObject, string localId, object newValue)
        {
            if (info?.MainTracker is null)
                return;
            info?.UpdateComponentTransformFunc?.Invoke(info, info.MainTracker,
                localId == "Position" ? (Vector3?)newValue : null,
                localId == "Rotation" ? (Vector3?)newValue : null,
                localId == "Scale" ? (Vector3?)newValue : null,
                manipulatedObject
            );
        }

        /// <summary>
        /// Reads the object's local pose, inverted for hand poses, and computes the change since
        /// drag start and, when recorded, since the tracker's start. A custom delegate receives
        /// everything. Otherwise the drag channel picks the offset, rotation or scale writer.
        /// setWithRefresh false wraps the delegate call in _noRefresh.
        /// </summary>
        private void UpdateFieldsWithObjectChange(GameObject obj, TrackerInfo info, RTG.Gizmo gizmo, TransformValueSet startDragTransform, bool invertedPosRot, bool setWithRefresh = true, bool aggregateUpdate = false)
        {
            var objTransform = obj.transform;
            var newPos = objTransform.localPosition;
            var newRot = objTransform.localEulerAngles;
            var newScale = objTransform.localScale;
            if (invertedPosRot)
            {
                InvertPosRot(newPos, newRot, out newPos, out newRot);
            }

            var objTransformVal = new TransformValueSet(objTransform, false);
            var changeFromDragStartTransform = objTransformVal.GetRelativeSet(startDragTransform); // The change relative with the transform from start of drag

            TransformValueSet changeFromTrackerStartTransform = null;
            if (info.StartTransformValueSet != null)
            {
                changeFromTrackerStartTransform = objTransformVal.GetRelativeSetUselessScale(info.StartTransformValueSet);
            }

            if (info.UpdateTrackerTransformFunc != null)
            {
                if (setWithRefresh)
                {
                    info.UpdateTrackerTransformFunc(info, info.MainTracker, startDragTransform, objTransformVal, changeFromDragStartTransform, obj, aggregateUpdate ? _setActionAggregator.AggregateSetAction : null);
                }
                else
                {
                    _noRefresh++;
                    try
                    {
                        info.UpdateTrackerTransformFunc(info, info.MainTracker, startDragTransform, objTransformVal, changeFromDragStartTransform, obj, aggregateUpdate ? _setActionAggregator.AggregateSetAction : null);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to record and set ");
                        Debug.LogException(ex);
                    }
                    finally { _noRefresh--; }
                }
            }
            else
            {
                // A scale that is (1,1,1) within Mathf.Approximately is written as null.
                var newScaleValue = (Vector3?)newScale;
                if (Mathf.Approximately(newScale.x, 1f) && Mathf.Approximately(newScale.y, 1f) && Mathf.Approximately(newScale.z, 1f))
                {
                    // nothing registered, do nothing
                    newScaleValue = null;
                }

                switch (gizmo.DragInfo.DragChannel)
                {
                    case GizmoDragChannel.Offset:
                        UpdateOffsetWithObjectChange(info, newPos, newRot, changeFromTrackerStartTransform, invertedPosRot, setWithRefresh, aggregateUpdate);
                        break;
                    case GizmoDragChannel.Rotation:
                        UpdateRotationWithObjectChange(info, obj, newPos, newRot, changeFromTrackerStartTransform, invertedPosRot, setWithRefresh, aggregateUpdate);
                        break;
                    case GizmoDragChannel.Scale:
                        UpdateScaleWithObjectChange(info, newScaleValue, changeFromTrackerStartTransform, setWithRefresh, aggregateUpdate);
                        break;

                }
            }
        }

        /// <summary>
        /// Writes a dragged position. With UseOriginal it is made relative to the object's start
        /// position, with the relative flag it is the change since the tracker's start. The
        /// aggregator is fed first, then the value is recorded. A hand-pose inversion also writes
        /// the rotation, chained to the position.
        /// </summary>
        private void UpdateOffsetWithObjectChange(TrackerInfo info, Vector3 newPos, Vector3 newRot, TransformValueSet fromStartChange, bool invertedPosRot, bool setWithRefresh = true, bool aggregateUpdate = false)
        {
            if (info.PositionTracker != null)
            {
                if (OptionalBool(info.UseOriginalTracker))
                {
                    if (info.OriginalValue != null) newPos -= info.OriginalValue.Position;
                }
                else if (OptionalBool(info.PositionRelativeTracker))
                {
                    newPos = fromStartChange.Pos;
                }

                if (aggregateUpdate)
                {
                    _setActionAggregator.AggregateSetAction(info.PositionTracker, newPos);
                    if (invertedPosRot) _setActionAggregator.AggregateSetAction(info.RotationTracker, newRot);
                }

                if (setWithRefresh)
                {
                    info.PositionTracker.RecordAndPerformSetAction(newPos);
                    if (invertedPosRot) info.RotationTracker.RecordAndPerformSetAction(newRot, true);
                }
                else
                {
                    info.PositionTracker.RefreshValue();
                    RecordSetWithoutRefresh(info.PositionTracker, newPos);
                    if (invertedPosRot)
                    {
                        info.RotationTracker.RefreshValue();
                        RecordSetWithoutRefresh(info.RotationTracker, newRot, true);
                    }
                }
            }
            else if (info.AxisTracker != null && info.DistanceTracker != null)
            {
                // Save also to distance and direction
                float magnitude = newPos.magnitude;
                Vector3 direction = Vector3.zero;
                if (magnitude > Mathf.Epsilon)
                {
                    direction = newPos.normalized;
                }

                if (aggregateUpdate)
                {
                    _setActionAggregator.AggregateSetAction(info.AxisTracker, direction);
                    _setActionAggregator.AggregateSetAction(info.DistanceTracker, magnitude);
                }

                if (setWithRefresh)
                {
                    info.AxisTracker.RecordAndPerformSetAction(direction);
                    info.DistanceTracker.RecordAndPerformSetAction(magnitude, true);
                }
                else
                {
                    info.AxisTracker.RefreshValue();
                    RecordSetWithoutRefresh(info.AxisTracker, direction);
                    info.DistanceTracker.RefreshValue();
                    RecordSetWithoutRefresh(info.DistanceTracker, magnitude, true);
                }
            }

        }

        /// <summary>
        /// Same pattern as the offset writer, for rotation. An override reference converts the
        /// local rotation into reference space, as inverse(reference) * parentRotation * local.
        /// That conversion runs before SimpleInvertedRotation, and a hand-pose inversion also
        /// writes the position, chained.
        /// </summary>
        private void UpdateRotationWithObjectChange(TrackerInfo info, GameObject obj, Vector3 newPos, Vector3 newRot, TransformValueSet fromStartChange, bool invertedPosRot, bool setWithRefresh = true, bool aggregateUpdate = false)
        {
            if (info.RotationTracker != null)
            {
                if (OptionalBool(info.UseOriginalTracker))
                {
                    if (info.OriginalValue != null) newRot -= info.OriginalValue.Rotation.eulerAngles;
                }
                else if (OptionalBool(info.RotationRelativeTracker))
                {
                    newRot = fromStartChange.Euler;
                }

                if (info.OverrideRotationReference != null)
                {
                    var hostRot = obj.transform.parent?.rotation ?? Quaternion.identity;
                    var diffRot = Quaternion.Euler(newRot);
                    diffRot = Quaternion.Inverse(info.OverrideRotationReference.rotation) * hostRot * diffRot;
                    newRot = diffRot.eulerAngles;
                    if (info.RotationTracker.Value == null)
                    {
                        _highlighter.DisableSocket();
                    }
                    else
                    {
                        _highlighter.EnableSocket();
                    }
                }

                if (info.SimpleInvertedRotation)
                {
                    newRot = Quaternion.Inverse(Quaternion.Euler(newRot)).eulerAngles;
                }

                if (aggregateUpdate)
                {
                    _setActionAggregator.AggregateSetAction(info.RotationTracker, newRot);
                    if (invertedPosRot) _setActionAggregator.AggregateSetAction(info.PositionTracker, newPos);
                }

                if (setWithRefresh)
                {
                    info.RotationTracker.RecordAndPerformSetAction(newRot);
                    if (invertedPosRot) info.PositionTracker.RecordAndPerformSetAction(newPos, true);
                }
                else
                {
                    info.RotationTracker.RefreshValue();
                    RecordSetWithoutRefresh(info.RotationTracker, newRot);
                    if (invertedPosRot)
                    {
                        info.PositionTracker.RefreshValue();
                        RecordSetWithoutRefresh(info.PositionTracker, newPos, true);
                    }
                }
            }
        }

        /// <summary>
        /// Relative scale uses the change since the tracker's start. Float trackers store only the
        /// x component, e.g. (2,3,4) stores 2, and a null scale stores null.
        /// </summary>
        private void UpdateScaleWithObjectChange(TrackerInfo info, Vector3? newScale, TransformValueSet fromStartChange, bool setWithRefresh = true, bool aggregateUpdate = false)
        {
            if (info.ScaleTracker != null)
            {
                if (OptionalBool(info.ScaleRelativeTracker))
                    newScale = fromStartChange.Scale;
                if (info.ScaleTracker.DisplayType == typeof(float)) // Make sure only first entry is used if we are scaling based on some other type (bool)
                {
                    if (aggregateUpdate) _setActionAggregator.AggregateSetAction(info.ScaleTracker, newScale?.x);
                    if (setWithRefresh)
                    {
                        info.ScaleTracker.RecordAndPerformSetAction(newScale?.x);
                    }
                    else
                    {
                        info.ScaleTracker.RefreshValue();
                        RecordSetWithoutRefresh(info.ScaleTracker, newScale?.x);
                    }
                }
                else
                {
                    if (aggregateUpdate) _setActionAggregator.AggregateSetAction(info.ScaleTracker, newScale);
                    if (setWithRefresh)
                    {
                        info.ScaleTracker.RecordAndPerformSetAction(newScale);
                    }
                    else
                    {
                        info.ScaleTracker.RefreshValue();
                        RecordSetWithoutRefresh(info.ScaleTracker, newScale);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a dragged box collider back when its value set differs from the start snapshot
        /// under the type's != operator. With a collider-size tracker the collider centre is
        /// converted into the parent's space as a position: local position (1,0,0), identity
        /// rotation and centre (0,0.5,0) give (1,0.5,0). Otherwise the centre and size become
        /// bounds.
        /// </summary>
        private void UpdateFieldsWithBoxColliderChange(TrackerInfo info, RTG.Gizmo gizmo, ColliderValueSet startDragValue, bool setWithRefresh = true, bool aggregateUpdate = false)
        {
            var boxComp = gizmo?.GetFirstBehaviourOfType<BoxColliderGizmo3D>();
            if (info == null || boxComp == null)
            {
                return;
            }

            var boxCol = boxComp.TargetCollider;
            var boxChange = new ColliderValueSet(boxCol);// get the box collider change
            if (boxChange != startDragValue)
            {
                if (info.ColliderSizeTracker != null)
                {
                    var newPos = boxCol.transform.localPosition + boxCol.transform.localRotation * boxCol.center;
                    var newScale = boxCol.size;
                    if (aggregateUpdate)
                    {
                        _setActionAggregator.AggregateSetAction(info.PositionTracker, newPos);
                        _setActionAggregator.AggregateSetAction(info.ColliderSizeTracker, newScale);
                    }

                    if (setWithRefresh)
                    {
                        info.PositionTracker.RecordAndPerformSetAction(newPos);
                        info.ColliderSizeTracker.RecordAndPerformSetAction(newScale, true);
                    }
                    else
                    {
                        RecordSetWithoutRefresh(info.PositionTracker, newPos);
                        RecordSetWithoutRefresh(info.ColliderSizeTracker, newScale, true);
                    }
                }
                else if (info.BoundsTracker != null)
                {
                    var newBounds = new Bounds(boxCol.center, boxCol.size);
                    if (aggregateUpdate) _setActionAggregator.AggregateSetAction(info.BoundsTracker, newBounds);
                    if (setWithRefresh)
                    {
                        info.BoundsTracker.RecordAndPerformSetAction(newBounds);
                    }
                    else
                    {
                        RecordSetWithoutRefresh(info.BoundsTracker, newBounds);
                    }
                }
            }
        }

        /// <summary>
        /// Snapshots the collider by kind and throws NotImplementedException for any other kind.
        /// The tracker delegate then gets the start and end values, plus the aggregator when
        /// aggregateUpdate is set; without a delegate nothing is written.
        /// </summary>
        private void UpdateFieldsWithColliderChange(TrackerInfo info, RTG.Gizmo gizmo, ColliderValueSet startDragValue, bool aggregateUpdate = false)
        {
            var col = info.ColliderObject.GetComponent<Collider>();
            ColliderValueSet newValue = null;
            switch (col)
            {
                case BoxCollider box:
                    newValue = new ColliderValueSet(box);
                    break;
                case SphereCollider sphere:
                    newValue = new ColliderValueSet(sphere);
                    break;
                case CapsuleCollider capsule:
                    newValue = new ColliderValueSet(capsule);
                    break;
                default:
                    throw new NotImplementedException($"{nameof(ProcedureEditViewSync)}.{nameof(UpdateFieldsWithColliderChange)}: Collider type '{col}' is not supported");
            }
            if (info.UpdateTrackerColliderFunc != null)
            {
                info.UpdateTrackerColliderFunc(info.MainTracker, gizmo, startDragValue, newValue, info.ColliderObject, aggregateUpdate ? _setActionAggregator.AggregateSetAction : null);
            }
        }

        /// <summary>
        /// aggregateUpdateFunc is null unless the caller asked for aggregation, so delegates must
        /// check it before use.
        /// </summary>
        public delegate void UpdateTrackerTransformFunc(TrackerInfo tInfo, TypeInstanceTracker tracker, TransformValueSet dragStartTransform, TransformValueSet dragEndTransform, TransformValueSet dragChangesTransform, GameObject movedObject, System.Action<TypeInstanceTracker, object> aggregateUpdateFunc);

        public delegate void UpdateTrackerColliderFunc(TypeInstanceTracker tracker, RTG.Gizmo gizmo, ColliderValueSet startValues, ColliderValueSet endValues, GameObject colliderObject, System.Action<TypeInstanceTracker, object> aggregateUpdateFunc);

        /// <summary>
        /// A missing tracker or a null value counts as false; any other value is cast to bool.
        /// </summary>
        private static bool OptionalBool(TypeInstanceTracker tracker)
        {
            if (tracker == null)
            {
                return false;
            }

            if (tracker.Value == null)
            {
                return false;
            }

            return (bool)tracker.Value;
        }

        /// <summary>
        /// Stores the tracker info and rebuilds the context without gizmos. It fetches the
        /// referenced object's start position for the UseOriginal offsets, and when a start time is
        /// given it advances there to capture the start values before advancing to the end time.
        /// Gizmos are placed last, on the object as it is at the final time.
        /// </summary>
        public async Task SetTransformManipulationContext(TrackerInfo trackerInfo, DetailedStateTarget startOfContext = null, DetailedStateTarget endOfContext = null)
        {
            _trackerInfo = trackerInfo;
            UpdateContext(false);
            if (_currentManipulationId != null)
                trackerInfo.OriginalValue = _procedureEditor.CurrentLivePlayer.ReferenceManager.GetStartPosition(_currentManipulationId);

            if (startOfContext != null)
            {
                await _procedureEditor.AdvanceProcedureTo(startOfContext);
                _trackerInfo.GrabStartValues(_currentManipulatedObject);
                await _procedureEditor.AdvanceProcedureTo(endOfContext);
            }

            UpdateGizmo();
        }

        /// <summary>
        /// Adds another zone instance under the manipulated object on every call, with unit local
        /// scale; nothing is added when nothing is manipulated.
        /// </summary>
        public void AddTeleportUserZoneGizmo()
        {
            if (_currentManipulatedObject != null)
            {
                GameObject teleportUserZoneGizmoGO = Instantiate(_teleportUserZoneGizmo, _currentManipulatedObject.transform, false);
                teleportUserZoneGizmoGO.transform.localScale = Vector3.one;
                teleportUserZoneGizmoGO.name = "TeleportUserZoneGizmo";
            }
        }

        /// <summary>
        /// Appends to the priority list without clearing _typeHandlers, so types already resolved
        /// keep their cached handler.
        /// </summary>
        public void RegisterTypeHandler(TypeSyncHandlerBase typeSyncHandler)
        {
            _prioritizedTypeHandlers.Add((typeSyncHandler.HandledType, typeSyncHandler));
        }

        /// <summary>
        /// Returns the cached validation result for a tracker, revalidating when the undo stack's
        /// ChangeCounter has moved or the cached tracker differs. Example: a result cached at
        /// counter 5 is recomputed once an edit raises it to 6. A non-empty message from the
        /// handler becomes an Error; otherwise the level is None.
        /// </summary>
        public (ValidationErrorLevel level, string description) GetCachedErrorDescriptions(TypeInstanceTracker tracker)
        {
            if (!_cachedErrors.TryGetValue(tracker, out ErrorDescriptionBundle cachedDesc))
            {
                cachedDesc = new ErrorDescriptionBundle();
                _cachedErrors[tracker] = cachedDesc;
            }

            long counter = _procedureEditor.UndoStack.ChangeCounter;

            if (cachedDesc.CounterWhenValidated != counter || tracker != cachedDesc.TrackerWhenValidated)
            {
                cachedDesc.CounterWhenValidated = counter;
                cachedDesc.TrackerWhenValidated = tracker;
                cachedDesc.ErrorCollected = (ValidationErrorLevel.None, null);
                if (GetHandlerForType(tracker.DisplayType, out TypeSyncHandlerBase handler))
                {
                    string errorMessage = handler.Validate(tracker);
                    if (!string.IsNullOrEmpty(errorMessage))
                        cachedDesc.ErrorCollected = (ValidationErrorLevel.Error, errorMessage);
                }
            }

            return cachedDesc.ErrorCollected;
        }

        /// <summary>
        /// Removes one tracker's cached result so it is revalidated on the next request.
        /// </summary>
        public void DeleteCachedErrors(TypeInstanceTracker tracker)
        {
            if (_cachedErrors.ContainsKey(tracker))
            {
                _cachedErrors.Remove(tracker);
            }
        }

        public void ClearCachedErrors()
        {
            _cachedErrors.Clear();
        }


        /// <summary>
        /// Per-tracker cache entry; the starting counter of -1 forces validation on first use
        /// unless the undo counter itself is -1.
        /// </summary>
        private class ErrorDescriptionBundle
        {
            public TypeInstanceTracker TrackerWhenValidated;
            public long CounterWhenValidated = -1;
            public (ValidationErrorLevel level, string message) ErrorCollected = (ValidationErrorLevel.None, null);
        }

        /// <summary>
        /// Only applies when the procedure version supports uniform scaling. It copies the dragged
        /// axis to all three, e.g. (2,1,1) scaled on X becomes (2,2,2); it always scales the
        /// manipulated object, whichever gizmo is being dragged.
        /// </summary>
        private void EnforceUniformScale(Axis scaledAxis)
        {
            if (!ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.EnforceUniformScaling, _procedureEditor.CurrentLivePlayer)) return;

            var scale = _currentManipulatedObject.transform.localScale;
            var uniformScaleAxisValue = scaledAxis switch { Axis.X => scale.x, Axis.Y => scale.y, Axis.Z => scale.z, _ => scale.x };
            _currentManipulatedObject.transform.localScale = new Vector3(uniformScaleAxisValue, uniformScaleAxisValue, uniformScaleAxisValue);
        }

        /// <summary>
        /// True only for a non-null transform whose name is one of the GizmoNames.
        /// </summary>
        public static bool IsGizmoObject(Transform t)
        {
            return t != null && GizmoNames.Contains(t.name);
        }
    }
}
