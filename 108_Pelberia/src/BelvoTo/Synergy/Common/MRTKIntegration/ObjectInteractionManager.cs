/*
 * Keeps one content viewer object as the shared active selection and turns its bounds control and
 * far manipulation on or off to match its lock and interaction permission. OnPointerDown records
 * what a valid pointer hit, and OnPointerUp runs that through a chain of filters before it selects
 * the hit viewer or clears the selection. Spawned content is selected when its spawn succeeds, and
 * the selection is cleared when a tool is grabbed or the connection state becomes Activating. The
 * published ObjectInteractionState and the cached _active* fields form one state:
 * SetActiveObjectInstance fills them, and it must come before SetObjectRelatedSettings, while
 * UnsetActiveObjectInstance detaches handlers and empties them.
 */
using System;
using DG.Tweening;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Microsoft.MixedReality.Toolkit.UI;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.UI;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Common.Multiplayer;
using BelvoTo.UiKeyboard;
using BelvoTo.Utilities;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
	public class ObjectInteractionManager : MonoSingleton<ObjectInteractionManager>, ObjectInteractionState.ICallbackHandler, IMixedRealityPointerHandler
	{
		[Header("Settings")]
		[SerializeField] private LayerMask _ignoreViewersOnTheseLayersMask;
		/// <summary>
		/// If a fresh screen ray first hits a collider on one of these layers, CanceledSelection
		/// may treat the release as cancelling the selection.
		/// </summary>
		[SerializeField] private LayerMask _cancelSelectionLayerMask;
		/// <summary>
		/// Flags naming the pointer kinds that IsPointerUpValid accepts, for pointer down and
		/// pointer up alike.
		/// </summary>
		[SerializeField] private Pointers _deselectablePointers;
		/// <summary>
		/// Consulted only in VR and only while nothing is selected.
		/// </summary>
		[SerializeField] private List<MixedRealityInputAction> _blockTheseActionsInVr = new ();

		private PlatformSpecificSetup _platform;
		private ContentNetworkSpawner _networkSpawner;
		private ViewerRoot _activeViewerRoot;
		private InteractionController _activeInteractionController;
		private BoundsControlOverride _activeBoundsControl;
		private ObjectManipulatorOverride _activeObjectManipulator;
		/// <summary>
		/// Selection candidate worked out at pointer down; pointer up acts only if its own
		/// candidate is the same, so a press on one object released over another does nothing.
		/// </summary>
		private GameObject _objectOnPointerDown;
		/// <summary>
		/// Set only by an accepted pointer down; consumed by the next pointer up or cleared by
		/// ClearPointerDownEvent when a selection is made.
		/// </summary>
		private bool _hadValidPointerDown;

		// state
		private PlatformState _platformState;
		private IosJoystickState _joystickState;
		private ToolInteractionState _toolState;
		private SynergyUserState _userState;
		/// <summary>
		/// One-shot flag that swallows the next pointer up which gets past the session and tool
		/// checks.
		/// </summary>
		private bool _ignoreOnPointerUp;
		/// <summary>
		/// Cached from the tool state; while true, pointer up and spawn events do not select
		/// anything.
		/// </summary>
		private bool _anyToolGrabbed;

		/// <summary>
		/// World-space distance below which the two hit points in CanceledSelection count as the
		/// same spot.
		/// </summary>
		private const float _CancelHitMinDistance = 0.02f;

		private ObjectInteractionState _objectInteractionState;

		/// <summary>
		/// State is published before the first await so other components see ActiveObject as null
		/// at once; everything after an await runs later, possibly after Start.
		/// </summary>
		private async void Awake()
		{
			_objectInteractionState = new ObjectInteractionState();
			_objectInteractionState.ActiveObject.Set(null);
			
			_objectInteractionState.CallbackHandler = this;
			_objectInteractionState.Publish();

			// Tool state setup and pointer handler registration run only after PlatformState is
			// available.
			_platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);

			// Until SynergyUserState exists, _userState stays null, InAnActiveSession returns
			// false and pointer events are ignored.
			SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () =>
			{
				_userState = SynergyStateManager.GetSingleton<SynergyUserState>();
				SynergyStateManager.Subscribe<ObjectInteractionManager>(
					this, OnConnectionStateChanged, _userState.ConnectionState);
			});

			
			_toolState = new ToolInteractionState();
			_toolState?.AnyToolGrabbed.Set(false);
			_toolState?.EraserToolGrabbed.Set(null);
			_toolState?.LaserPointerToolGrabbed.Set(null);
			_toolState?.DrawingPenToolGrabbed.Set(null);
			_toolState?.Publish();

			// AnyToolGrabbed is left out of the subscription because OnToolStateChanged derives it
			// from these three fields.
			SynergyStateManager.Subscribe<ObjectInteractionManager>(this, OnToolStateChanged,
				_toolState.DrawingPenToolGrabbed, _toolState.LaserPointerToolGrabbed, _toolState.EraserToolGrabbed);

			CoreServices.InputSystem?.RegisterHandler<IMixedRealityPointerHandler>(this);

			// The joystick state is fetched only on iOS; elsewhere it stays null and
			// IsUsingJoystick returns false.
			if (_platformState.IsIOS)
			{
				_joystickState = await SynergyStateManager.GetSingletonAsync<IosJoystickState>(this);
			}
		}

		private void Start()
		{
			_platform = PlatformSpecificSetup.Instance;
			_networkSpawner = ContentNetworkSpawner.Instance;
			_networkSpawner.OnSpawnSuccessEvent += SetActiveObject_OnSpawnSuccessEvent;
		}

		public void DeselectActiveGameObject()
		{
			UnsetActiveObjectInstance();
		}

		/// <summary>
		/// Unsetting the old object first detaches its handlers and hides its bounds.
		/// SetActiveObjectInstance may refuse the object, and SetObjectRelatedSettings then finds
		/// no cached controls and changes nothing.
		/// </summary>
		public void SetActiveGameObject(GameObject go, bool ignorePointerUp = true)
		{
			if (_objectInteractionState.ActiveObject.Value != null)
			{
				UnsetActiveObjectInstance();
			}

			SetActiveObjectInstance(go);
			SetObjectRelatedSettings();
			_ignoreOnPointerUp = ignorePointerUp;
		}

		private void OnToolStateChanged()
		{
			if (_toolState == null) return;

			// Example: the pen is grabbed while laser and eraser are null, so the result is true
			// and the current selection is cleared.
			_anyToolGrabbed = _toolState.DrawingPenToolGrabbed.Value != null ||
				_toolState.LaserPointerToolGrabbed.Value != null ||
				_toolState.EraserToolGrabbed.Value != null;

			_toolState.AnyToolGrabbed.Set(_anyToolGrabbed, false);

			if (_anyToolGrabbed)
			{
				UnsetActiveObjectInstance();
			}
		}

		private void OnConnectionStateChanged()
		{
			// While the connection is being activated, no selection is kept.
			if (_userState?.ConnectionState?.Value == SynergyUserState.NetworkState.Activating)
			{
				UnsetActiveObjectInstance();
			}
		}

		private void SetActiveObject_OnSpawnSuccessEvent(string viewerId)
		{
			// The spawned object is looked up by viewer id through a callback, and the old
			// selection is cleared even when a tool is held.
			ContentViewerUniqueIdManager.GetGameObject(viewerId, (GameObject spawnedGo) =>
			{
				UnsetActiveObjectInstance();

				if (_anyToolGrabbed) return;

				SetActiveObjectInstance(spawnedGo);

				if (_activeViewerRoot == null)
				{
					return;
				}

				// Screenspace content is configured at once, and other types wait for their media
				// to load; the handler for that event removes itself, so it runs once.
				if (_activeViewerRoot.MediaType == ContentType.Screenspace)
				{
					SetObjectRelatedSettings();
				}
				else
				{
					_activeViewerRoot.OnMediaContentLoaded += SetObjectRelatedSettings;
				}

				// For these types the release of the current press must not change the selection
				// just made.
				if (_activeViewerRoot.MediaType == ContentType.WebBrowser ||
				    _activeViewerRoot.MediaType == ContentType.Asset3D)
				{
					_ignoreOnPointerUp = true;
				}
			});
		}

		private void OnDisable()
		{
			if (_networkSpawner != null)
				_networkSpawner.OnSpawnSuccessEvent -= SetActiveObject_OnSpawnSuccessEvent;

			SynergyStateManager.ClearAllSubscriptions<ObjectInteractionManager>(this);
			CoreServices.InputSystem?.UnregisterHandler<IMixedRealityPointerHandler>(this);
		}

		#region IMixedRealityPointerHandler

		/// <summary>
		/// The order matters: the pointer-down gate is consumed before anything else, so each press
		/// is evaluated at most once, and the ignore flag is consumed only after the session and
		/// tool checks pass.
		/// </summary>
		public void OnPointerUp(MixedRealityPointerEventData eventData)
		{
			if (!_hadValidPointerDown)
				return;

			_hadValidPointerDown = false;

			if (!InAnActiveSession())
				return;

			if (_anyToolGrabbed)
				return;

			if (_ignoreOnPointerUp)
			{
				_ignoreOnPointerUp = false;
				return;
			}

			if (!IsPointerUpValid(eventData))
				return;

			if (ShouldBlockThisVrAction(eventData.MixedRealityInputAction))
				return;

			if (IsTypingOnVrKeyboard(eventData))
				return;

			if (IsUsingJoystick())
				return;

			if (CanceledSelection(eventData))
				return;

			if (!IsObjectSameAsOnPointerDown(eventData))
				return;

			RegisterActiveObjectFromEventData(eventData);
		}

		private bool InAnActiveSession()
		{
			// Compares enum values, so only states declared after Connected count as active; an
			// unknown state is read as NoNetwork.
			return (_userState?.ConnectionState?.Value ?? SynergyUserState.NetworkState.NoNetwork) > SynergyUserState.NetworkState.Connected;
		}

		private bool IsPointerUpValid(MixedRealityPointerEventData eventData)
		{
			// Each enabled flag accepts its pointer class or any subclass, and the first match
			// returns true. Example: with GrabPointer and RayPointer set, a pointer type deriving
			// from LinePointer is accepted and a PokePointer is not.
			if (_deselectablePointers.HasFlag(Pointers.GrabPointer))
			{
				if (eventData.Pointer.GetType().IsSubclassOf(typeof(SpherePointer)) ||
				    eventData.Pointer.GetType() == typeof(SpherePointer))
				{
					return true;
				}
			}

			if (_deselectablePointers.HasFlag(Pointers.MousePointer))
			{
				if (eventData.Pointer.GetType().IsSubclassOf(typeof(BaseMousePointer)) ||
				    eventData.Pointer.GetType() == typeof(BaseMousePointer))
				{
					return true;
				}
			}

			if (_deselectablePointers.HasFlag(Pointers.PokePointer) && (eventData.Pointer.GetType()
				    .IsSubclassOf(typeof(PokePointer)) || eventData.Pointer.GetType() == typeof(PokePointer)))
			{
				return true;
			}

			if (_deselectablePointers.HasFlag(Pointers.RayPointer))
			{
				if (eventData.Pointer.GetType().IsSubclassOf(typeof(LinePointer)) ||
				    eventData.Pointer.GetType() == typeof(LinePointer))
				{
					return true;
				}
			}

			if (_deselectablePointers.HasFlag(Pointers.TouchPointer))
			{
				if (eventData.Pointer.GetType().IsSubclassOf(typeof(TouchPointer)) ||
				    eventData.Pointer.GetType() == typeof(TouchPointer))
				{
					return true;
				}
			}

			return false;
		}

		private bool ShouldBlockThisVrAction(MixedRealityInputAction action)
		{
			// Reads _platform, which is assigned in Start.
			if (_platform.PlatformType != PlatformState.Type.VR)
				return false;

			if (_objectInteractionState.ActiveObject.Value != null)
				return false;

			var shouldBlock = false;
			// True when any listed action equals the given one.
			foreach (var listedAction in _blockTheseActionsInVr)
			{
				shouldBlock |= listedAction == action;
			}

			return shouldBlock;
		}

		private bool IsTypingOnVrKeyboard(MixedRealityPointerEventData eventData)
		{
			var hitGo = eventData.Pointer.Result.Details.Object;
			if (hitGo == null)
				return false;

			// A hit on the keyboard itself or on an object containing a key counts as typing.
			var hitParentKeyboard = hitGo.GetComponentInParent<global::UiKeyboard>() != null;
			var hitChildKey = hitGo.GetComponentInChildren<UiKeyboardKey>() != null;

			return hitParentKeyboard || hitChildKey;
		}

		private bool IsUsingJoystick()
		{
			if (_joystickState == null)
				return false;

			// WasMoving also counts, so the release that ends a joystick move does not select.
			return _joystickState.IsMoving || _joystickState.WasMoving;
		}

		private bool IsObjectSameAsOnPointerDown(MixedRealityPointerEventData eventData)
		{
			// Both candidates come from GetHitObjectFromEventData, so a press and release on empty
			// space compare null to null, pass, and lead to deselection.
			var hitObject = GetHitObjectFromEventData(eventData);
			return _objectOnPointerDown == hitObject;
		}

		private bool CanceledSelection(MixedRealityPointerEventData eventData)
		{
			// A second ray is cast from the touch or mouse position and compared with the
			// pointer's own hit. On iOS, with no touch present, it returns false.
			var hitRaycastResult = eventData.Pointer.Result.Details.LastRaycastHit;
			var hitCollider = hitRaycastResult.collider;
			if (hitCollider == null)
				return false;

			var mainCam = Camera.main;
			var outRay = new Ray(Vector3.zero, Vector3.zero);
			if (_platform.PlatformType == PlatformState.Type.iOS)
			{
				if (Input.touchCount <= 0)
					return false;

				outRay = mainCam.ScreenPointToRay(Input.touches[0].position);
			}
			else if (_platform.PlatformType == PlatformState.Type.Windows ||
			         _platform.PlatformType == PlatformState.Type.Mac)
			{
				outRay = mainCam.ScreenPointToRay(Input.mousePosition);
			}

			var combinedMask = CoreServices.InputSystem.InputSystemProfile.PointerProfile.PointingRaycastLayerMasks
				.Aggregate(0, (current, mask) => current | mask);

			if (Physics.Raycast(outRay, out var innerHitRaycastResult, float.MaxValue, combinedMask))
			{
				if ((_cancelSelectionLayerMask & (1 << innerHitRaycastResult.collider.gameObject.layer)) != 0)
				{
					// Example: the pointer hit (0,0,1) and the new ray hit (0,0,1.01); the
					// distance is 0.01, below 0.02, so the release is not cancelled.
					if (Vector3.Distance(innerHitRaycastResult.point, hitRaycastResult.point) <
					    _CancelHitMinDistance)
						return false;

					return innerHitRaycastResult.collider.gameObject != hitCollider.gameObject;
				}
			}

			return false;
		}

		private void RegisterActiveObjectFromEventData(MixedRealityPointerEventData eventData)
		{
			// A click on the content UI while something is selected leaves the selection
			// untouched.
			if (HasHitUi(eventData, out var hitGo))
			{
				return;
			}

			if (HasHitObject(eventData, out var result))
			{
				// Clicks on the active browser's web view go to the browser and do not change the
				// selection.
				if (ShouldExecuteWebBrowserSetBehaviour(result))
					return;

				// When the same object is hit again it is not unset; it is set again, which
				// refreshes the cached controls, and the handlers are re-added with -= before +=,
				// so no handler is doubled.
				if (_objectInteractionState.ActiveObject.Value != result)
				{
					UnsetActiveObjectInstance();
				}

				SetActiveObjectInstance(result);
				SetObjectRelatedSettings();
			}
			else
			{
				UnsetActiveObjectInstance();
			}
		}

		/// <summary>
		/// Follows the same decisions as RegisterActiveObjectFromEventData and gives the candidate,
		/// or null for UI, the web view or nothing interactable.
		/// </summary>
		private GameObject GetHitObjectFromEventData(MixedRealityPointerEventData eventData)
		{
			if (HasHitUi(eventData, out _))
			{
				return null;
			}

			if (HasHitObject(eventData, out var result))
			{
				if (ShouldExecuteWebBrowserSetBehaviour(result))
					return null;

				return result;
			}

			return null;
		}

		/// <summary>
		/// True only while the active selection is a WebBrowser viewer and the hit object's parent
		/// is that viewer's web view object.
		/// </summary>
		private bool ShouldExecuteWebBrowserSetBehaviour(GameObject result)
		{
			if (_objectInteractionState.ActiveObject.Value == null ||
			    _activeViewerRoot == null ||
			    _activeViewerRoot.MediaType != ContentType.WebBrowser)
			{
				return false;
			}

			var activeWebBrowser = _activeViewerRoot.Viewer as WebBrowserViewer;
			if (activeWebBrowser == null)
				return false;

			var activeWebBrowserObject = activeWebBrowser.GetWebView();

			if (activeWebBrowserObject == null)
			{
				return false;
			}

			return activeWebBrowserObject.gameObject == result.transform.parent.gameObject;
		}

		/// <summary>
		/// Counts as UI only while something is selected; IContentUI is searched in parents,
		/// including inactive ones. Any exception reading the pointer result gives false.
		/// </summary>
		private bool HasHitUi(MixedRealityPointerEventData eventData, out GameObject result)
		{
			try
			{
				result = eventData.Pointer.Result.Details.Object;

				return _objectInteractionState.ActiveObject.Value != null && result != null &&
				       (result.gameObject.GetComponentInParent<IContentUI>(true) != null ||
				        result.gameObject.GetComponentInParent<ScreenspaceContentUI>(true) != null ||
				        result.gameObject.GetComponent<ScreenspaceContentUI>() != null);
			}
			catch (Exception)
			{
				result = null;
				return false;
			}
		}

		private bool HasHitObject(MixedRealityPointerEventData eventData, out GameObject result)
		{
			try
			{
				var hitObject = eventData.Pointer.Result.Details;

				return HasHitObject(hitObject.Object, out result);
			}
			catch (Exception)
			{
				result = null;
				return false;
			}
		}

		/// <summary>
		/// Turns a raw hit into a selectable root in this order: the enclosing viewer's transform,
		/// a child of a bounds rig, a gizmo's viewer root, or an object under an ObjectManipulator
		/// and a viewer that is not on an ignored layer. A null input throws inside and ends in the
		/// catch with false.
		/// </summary>
		public bool HasHitObject(GameObject hitGameObject, out GameObject result)
		{
			try
			{
				result = hitGameObject;

				//we hit a viewer
				var viewer = result.GetComponentInParent<IContentViewer>();
				if (viewer != null)
					result = viewer.GetTransform().gameObject;

				//we hit a bounds visualization of an image
				var visParent = result.GetComponentInParent<BoundsControl>();
				// This test uses result after it may already have been replaced by the viewer
				// object.
				if (visParent != null && result.transform.parent == visParent.RigRoot)
				{
					return true;
				}

				//we hit a gizmo
				var gizmoController = result.GetComponentInParent<ObjectManipulatorGizmoController>();
				if (gizmoController != null)
				{
					result = gizmoController.ViewerRoot.gameObject;
					return true;
				}

				//we hit a model with an object manipulator
				if (result != null && result.GetComponentInParent<ObjectManipulator>() != null && result.GetComponentInParent<IContentViewer>() != null)
				{
					return !IsHitViewerOnIgnoreLayer(result);
				}

				//we didn't hit any interactable
				return false;
			}
			catch (Exception)
			{
				result = null;
				return false;
			}
		}

		/// <summary>
		/// Procedure viewers always get active edges, lock or not; other viewers get them only
		/// while unlocked, and an object with no ViewerRoot never does.
		/// </summary>
		public bool EnableActiveEdgesWhenMovingObject(GameObject hitGameObject)
		{
			var viewerRoot = hitGameObject?.GetComponentInParent<ViewerRoot>();

			if (viewerRoot == null)
				return false;

			if (viewerRoot.Viewer is ProcedureViewer) // procedure are different. 
				return true;
			
			return !viewerRoot.IsLocked;
		}

		/// <summary>
		/// With no viewer the camera moves normally. An unlocked procedure blocks it, and a locked
		/// procedure allows it unless the clicked part has its own Rigidbody off the viewer object.
		/// Other viewers allow it when locked or when they are not the active selection.
		/// </summary>
		public bool EnableNormalCameraMovementWhenMovingObject(GameObject viewerObjectHitWhenClicked, GameObject objectHitWhenClicked)
		{
			var viewerRoot = viewerObjectHitWhenClicked?.GetComponentInParent<ViewerRoot>();

			if (viewerRoot == null)
				return true;

			if (viewerRoot.Viewer is ProcedureViewer)
			{
				// procedure are different. 
				if (!viewerRoot.IsLocked)
				{
					return false;
				}
				if (objectHitWhenClicked == null)
				{
					return true;
				}
				var rigidbody = objectHitWhenClicked.GetComponent<Rigidbody>();
				if (rigidbody == null)
				{ 
					rigidbody = objectHitWhenClicked.GetComponentInParent<Rigidbody>();
				}

				// Example: a locked procedure part with a Rigidbody on its own child object gives
				// false, so the camera stays still while that part moves.
				return rigidbody == null ||
                    rigidbody.gameObject == viewerObjectHitWhenClicked;
			}
			
			if (viewerRoot.IsLocked)
				return true;

			return _objectInteractionState.ActiveObject?.Value == null ||
			       _objectInteractionState.ActiveObject.Value != viewerObjectHitWhenClicked;
		}


		private bool IsHitViewerOnIgnoreLayer(GameObject viewerGameObject)
		{
			// The IViewer is searched below and then above, and a viewer with no IViewer is
			// treated as ignored.
			var viewer = viewerGameObject.GetComponentInChildren<IViewer>() ??
			             viewerGameObject.GetComponentInParent<IViewer>();
			
			if (viewer == null)
				return true;

			// Example: viewer.Layer 8 gives 1 << 8 = 256, so the viewer is ignored when bit 8 is
			// set in the mask.
			return (_ignoreViewersOnTheseLayersMask & (1 << viewer.Layer)) != 0;
		}

		/// <summary>
		/// Does not release a previous selection; callers unset first. It refuses everything while
		/// Connecting and refuses PortableFacilityDescription content, and in both cases leaves all
		/// state unchanged.
		/// </summary>
		private void SetActiveObjectInstance(GameObject activeObject)
		{
			if (_userState?.ConnectionState?.Value == SynergyUserState.NetworkState.Connecting)
				return;

			var viewerRoot = activeObject.GetComponentInParent<ViewerRoot>();
			if (viewerRoot != null && viewerRoot.GetContentType() == ContentType.PortableFacilityDescription)
				return;

			// The viewer root is cached even when its content is not shown yet, while ActiveObject
			// is set to null.
			_activeViewerRoot = viewerRoot;

			if (_activeViewerRoot != null && _activeViewerRoot.ContentShown)
			{
				// Clearing the gate makes the release of the press that caused this selection do
				// nothing.
				ClearPointerDownEvent();
				_objectInteractionState.ActiveObject.Set(activeObject);

				_activeInteractionController = _objectInteractionState.ActiveObject.Value.GetComponentInParent<InteractionController>();
				_activeBoundsControl = _objectInteractionState.ActiveObject.Value.GetComponentInParent<BoundsControlOverride>();
				_activeObjectManipulator = _objectInteractionState.ActiveObject.Value.GetComponentInParent<ObjectManipulatorOverride>();
			}
			else
			{
				_objectInteractionState.ActiveObject.Set(null);

				_activeInteractionController = null;
				_activeBoundsControl = null;
				_activeObjectManipulator = null;
			}
		}

		/// <summary>
		/// Interaction is enabled only when the viewer is unlocked and the controller allows it.
		/// Without a controller the bounds are shown but interaction stays disabled, and bounds are
		/// shown for an allowed controller even when locked.
		/// </summary>
		private void SetObjectRelatedSettings()
		{
			var interactionEnabled = false;

			if (_activeViewerRoot != null)
			{
				_activeViewerRoot.OnLockChanged -= OnActiveViewerRootLockChanged;
				_activeViewerRoot.OnLockChanged += OnActiveViewerRootLockChanged;

				if (_activeInteractionController != null)
				{
					_activeInteractionController.InteractionAllowedChanged -= OnActiveInteractionAllowedChanged;
					_activeInteractionController.InteractionAllowedChanged += OnActiveInteractionAllowedChanged;

					interactionEnabled = !_activeViewerRoot.IsLocked && _activeInteractionController.InteractionAllowed;

					if (_activeInteractionController.InteractionAllowed)
						_activeViewerRoot.BoundsVisibilityUpdated(true);
				}
				else
				{
					_activeViewerRoot.BoundsVisibilityUpdated(true);
				}
			}

			EnableObjectInteraction(interactionEnabled);
		}

		/// <summary>
		/// Called by OnMediaContentLoaded; removes itself so later loads do not reconfigure the
		/// selection.
		/// </summary>
		private void SetObjectRelatedSettings(ContentType type)
		{
			if (_activeViewerRoot != null)
			{
				_activeViewerRoot.OnMediaContentLoaded -= SetObjectRelatedSettings;
			}

			SetObjectRelatedSettings();
		}

		/// <summary>
		/// Only far manipulation follows this change; the bounds control keeps its Active value.
		/// </summary>
		private void OnActiveInteractionAllowedChanged(bool interactionAllowed)
		{
			if (_activeViewerRoot != null && _activeObjectManipulator != null)
				_activeObjectManipulator.AllowFarManipulation = !_activeViewerRoot.IsLocked && interactionAllowed;
		}

		/// <summary>
		/// Uses only the lock flag and does not consult InteractionAllowed.
		/// </summary>
		private void OnActiveViewerRootLockChanged(bool locked)
		{
			EnableObjectInteraction(!locked);
		}

		public void UnsetActiveObjectInstance()
		{
			// Nothing is cleared when ActiveObject is null, including a viewer root cached by
			// SetActiveObjectInstance for content that was not shown.
			if (_objectInteractionState.ActiveObject.Value != null)
			{
				if (_activeViewerRoot != null)
				{
					_activeViewerRoot.OnLockChanged -= OnActiveViewerRootLockChanged;
					_activeViewerRoot.BoundsVisibilityUpdated(false);

					// Runs while _activeViewerRoot is still set, since it reads it.
					ExecuteWebBrowserUnsetBehaviour();
				}
				_activeViewerRoot = null;

				if (_activeBoundsControl != null)
					_activeBoundsControl.Deactivate();
				_activeBoundsControl = null;

				if (_activeInteractionController != null)
					_activeInteractionController.InteractionAllowedChanged -= OnActiveInteractionAllowedChanged;
				_activeInteractionController = null;

				if (_activeObjectManipulator != null)
					_activeObjectManipulator.ForceEndManipulation();
				_activeObjectManipulator = null;

				_objectInteractionState.ActiveObject.Set(null);
			}
		}

		private void ExecuteWebBrowserUnsetBehaviour()
		{
			// A browser this user hosts is switched to Visitor when it is deselected.
			if (_activeViewerRoot.MediaType == ContentType.WebBrowser)
			{
				var activeBrowser = _activeViewerRoot.Viewer as WebBrowserViewer;
				if (activeBrowser != null &&
				    activeBrowser.GetBrowserRole() == WebBrowserViewer.WebBrowserRole.Host)
				{
					activeBrowser.ChangeWebBrowserState(WebBrowserViewer.WebBrowserRole.Visitor);
				}
			}
		}

		/// <summary>
		/// Applies the same session and pointer-type filters as pointer up but does not check for
		/// grabbed tools. The raw hit object is published, while the filtered candidate is kept for
		/// comparison.
		/// </summary>
		public void OnPointerDown(MixedRealityPointerEventData eventData)
		{
			if (!InAnActiveSession())
				return;

			if (!IsPointerUpValid(eventData))
				return;

			_hadValidPointerDown = true;
			_objectOnPointerDown = GetHitObjectFromEventData(eventData);
			_objectInteractionState.PointerDownObject.Set(eventData.Pointer?.Result?.Details.Object);
		}

		/// <summary>
		/// Resets what OnPointerDown set, so the pending pointer up is dropped at the gate.
		/// </summary>
		private void ClearPointerDownEvent()
		{
			_objectInteractionState.PointerDownObject.Set(null);
			_hadValidPointerDown = false;
		}

		/// <summary>
		/// Drag and click need no handling, but the interface requires these members.
		/// </summary>
		public void OnPointerDragged(MixedRealityPointerEventData eventData) { }

		public void OnPointerClicked(MixedRealityPointerEventData eventData) { }

		#endregion IMixedRealityPointerHandler

		/// <summary>
		/// Null while nothing is selected or the selection has no BoundsControlOverride in its
		/// parents.
		/// </summary>
		public BoundsControlOverride GetActiveBoundsControlOverride()
		{
			return _activeBoundsControl;
		}

		public ViewerRoot GetActiveObjectViewerRoot()
		{
			return _activeViewerRoot;
		}

		/// <summary>
		/// Applies one flag to both controls and skips any that are missing.
		/// </summary>
		private void EnableObjectInteraction(bool enabled)
		{
			if (_activeBoundsControl != null)
				_activeBoundsControl.Active = enabled;

			if (_activeObjectManipulator != null)
				_activeObjectManipulator.AllowFarManipulation = enabled;
		}
	}
}
