/*
 * MoveObjectOperation holds the settings for a step in which the user slides a target object a set
 * distance along one local axis, and it names MoveOperationHandler to run that step. In Start, the
 * handler finds the target and adds move and rotation constraint components. It also adds a
 * TransformOperationListener that reports progress through OnProgressUpdated, which drives the
 * progress actions and the ready-to-finish state. On non-VR platforms the handler hands the step
 * to a fallback press handler. In VR it sets up highlighting, a hand pose override and an
 * interaction helper whose grab callbacks toggle _grabbed. Finish tears this down and animates the
 * object to _desiredPosition, while SilentExecuteMainBody jumps straight there and records a
 * rollback.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Photon.Pun;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer.Avatars;
using UnityEngine;
using BelvoTo.Synergy.Common.MRTKIntegration;
using HandPose = Pelberia.Common.Multiplayer.Avatars.HandPose;
using Microsoft.MixedReality.Toolkit.Experimental.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.MixedReality.Toolkit;
using Microsoft;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;

namespace Pelberia.Common.Procedures {

	[DisplayTitle("Move Object", "MoveOperation")]
	public class MoveObjectOperation : Operation {
		/// <summary>
		/// Start and SilentExecuteMainBody resolve this reference through the player's
		/// ReferenceManager. If no object is found, Start ends with a failed finish.
		/// </summary>
		[Tooltip("The target object to move.")]
		[DisplayTitle("Object")]
		[HideNullOption]
		public string Target = "";

		[Tooltip("The hand pose for VR hands when interacting.")]
		[JsonConverter(typeof(StringEnumConverter))]
		public HandPose HandPoseType = HandPose.Move;

		[Tooltip("Choose which axis to move on.")]
		[JsonConverter(typeof(StringEnumConverter))]
		public TransformOperation.TransformAxis Axis;

		/// <summary>
		/// This value is added to the object's local position along Axis. A negative value also
		/// tells the placement indicator that the movement runs in the reverse direction.
		/// </summary>
		[Tooltip("How many meters to move.")]
		public float Distance;

		/// <summary>
		/// When this is null, Start passes 0.05 to the listener.
		/// </summary>
		[Advanced]
		[RangeAndChange(0f, float.MaxValue, 0.1f)]
		[Tooltip("Buffer distance in meters for when the operation is automatically completed. Defaults to 0.05 m.")]
		public float? DeadZone;

		/// <summary>
		/// When this is null, AnimateTransform uses 0.25 s. Quick autoplay forces 0, and when
		/// autoplay is off on a non-VR platform NonVRCompletionDuration is used instead.
		/// </summary>
		[Advanced]
		[RangeAndChange(0f, float.MaxValue, 0.1f)]
		[Tooltip("Duration of the automatic deadzone animation. Default is 0.25 seconds")]
		public float? DeadZoneDuration;

		[Advanced]
		[Tooltip("Guidance offset from target.")]
		public Vector3? HighlightOffset;

		/// <summary>
		/// Used only when autoplay is off on a non-VR platform; it falls back to 1 s when null.
		/// </summary>
		[Advanced]
		[RangeAndChange(0f, float.MaxValue, 0.1f)]
		[Tooltip("The amount of time it will take to complete the operation on a non-VR platform.")]
		[DisplayTitle("Non-VR completion duration")]
		public float? NonVRCompletionDuration;

		/// <summary>
		/// SetupProgressActions skips any entry that cannot progress and has no
		/// OnProgressFireValue.
		/// </summary>
		[Advanced]
		[ChildAddLabel("Progress action", "Add an action to be executed gradually while this operation progresses")]
		[HideNullOption]
		[Tooltip("As the user completes the operation from 0 to 100%, so will any of the these actions progress.")]
		public List<ConfigurationAction> OnProgressActions = new List<ConfigurationAction>();

		protected override HighlightOverrideSettings GetRelevantOverrides() {
			return new HighlightOverrideSettings {
				ShowHighlight = true,
				ShowPlacementIndicator = true,
				ShowDirectionalArrows = true,
				ShowThroughGeometry = true,
			};
		}

		public override Type GetHandler() {
			return typeof(MoveOperationHandler);
		}
	}

	public class MoveOperationHandler : BaseOperationHandler {
		public MoveObjectOperation Operation;

		/// <summary>
		/// Filled by SetupProgressActions. These handlers are fed progress both during the
		/// interaction and during the finishing animation.
		/// </summary>
		List<BaseConfigurationActionHandler> _progressActionHandlers = new List<BaseConfigurationActionHandler>();

		GameObject _objectToGrab;

		ObjectInteractionHelper _objectInteractionHelper;
		Highlighter _highlighter;

		HighlightSettings _highlightSettings;
		ProcedurePlayer _procedurePlayer;

		TransformOperationListener _transformOperationListener;

		/// <summary>
		/// GetPosition sets this to the start local position plus Distance along the chosen axis.
		/// The listener, the finish animation and silent execution all use it as the target.
		/// </summary>
		Vector3 _desiredPosition;
		/// <summary>
		/// AnimateTransform interpolates from this value to 1, so the progress actions carry on
		/// from where the user stopped instead of jumping.
		/// </summary>
		float _latestProgress;
		bool _hoveringTarget;

		/// <summary>
		/// Set only when the target itself carries a GrabbableController, and Finish then
		/// force-destroys that controller.
		/// </summary>
		bool _destroyGrabbable;
		bool _mustHoldGrabbable;

		PressOperationHandler _fallbackPressOperationHandler;

		MRTK_HandPoseOverrider _handPoseOverrider;

		InteractivePlacementIndicator _placementIndicator;
		GrabbableController _grabbableController;
		
		RotationAxisConstraint _rotationAxisConstraint;
		MRTK_SimplifiedMoveAxisConstraint _moveAxisConstraint;

		/// <summary>
		/// True between interaction start and end. OnProgressUpdated reports completion only while
		/// this is true.
		/// </summary>
		bool _grabbed = false;

		public MoveOperationHandler(MoveObjectOperation operation) : base(operation) {
			Operation = operation;
		}

		public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly) {
			await base.Start(procedurePlayer, finishQuickly);

			_procedurePlayer = procedurePlayer;
			_objectToGrab = procedurePlayer.ReferenceManager.GetGameObject(Operation.Target, false);

			// Nothing has been added to the scene yet, so returning here leaves no components to
			// clean up.
			if (_objectToGrab == null) {
				Debug.LogError("Could not find object to grab " + (Operation.Target ?? "NULL"));
				RequestFinish(false);
				return;
			}

			
			/* Add an axis constraint component that is needed for movement
			this can't be part of the prefab since the prefab component does not work */
			_moveAxisConstraint = _objectToGrab.AddComponent<MRTK_SimplifiedMoveAxisConstraint>();
			// Setup runs before the constrained axes are assigned further down.
			_moveAxisConstraint.Setup();

			// Get the start position of the object to be moved and the desired position
			GetPosition(
				out var startPosition,
				out var sliderAxis,
				out var constrainedAxes);
			float deadZone = Operation.DeadZone ?? 0.05f;
			// The progress handler list is filled before the listener is started with
			// OnProgressUpdated as its callback.
			SetupProgressActions(finishQuickly);

			_moveAxisConstraint.ConstraintOnMovement = constrainedAxes;
			
			_rotationAxisConstraint = _objectToGrab.AddComponent<RotationAxisConstraint>();
			_rotationAxisConstraint.ConstraintOnRotation = (AxisFlags) 0b0111; //<-- Setting all axis to false  (any axes on for some reason produce errors);

			_transformOperationListener = _objectToGrab.AddComponent<TransformOperationListener>();

			
			// The listener receives the start position, the target, the distance, the dead zone
			// and the axis, and it calls OnProgressUpdated with the progress and a destination
			// flag.
			_transformOperationListener.StartListen(
				startPosition,
				_desiredPosition,
				Operation.Distance,
				deadZone,
				Operation.Axis,
				OnProgressUpdated);

			// GetComponentInParent checks the target itself before its parents, so if the target
			// has its own controller, that controller is the one found.
			_grabbableController = _objectToGrab.GetComponentInParent<GrabbableController>();

			// When this operation has been finished we need to make sure any grabbable components are destroyed
			if (_objectToGrab.GetComponent<GrabbableController>() != null) {
				// The constraints and the listener were already added at this point, and Finish
				// removes them together with the controller.
				_destroyGrabbable = true;
				Debug.LogError("[TransformOperationHandler] Target is marked as grabbable. This does not work with the need for constraints of the TransformOperationHandler.");
				RequestFinish(false);
				return;
			}

			// Create a fall back press operation
			if (PlatformSpecificSetup.Instance.PlatformType != PlatformState.Type.VR) {
				// Create an artificial pressoperation so that the operation can still be done on non-VR platforms
				PressOperation pressOperation = new PressOperation {
					UID = Operation.UID,
					Target = Operation.Target,
					HighlightOffset = Operation.HighlightOffset,
					GuidanceOverrideSettings = Operation.GuidanceOverrideSettings,
					Context = Operation.Context,
				};

				// Initiate this press operation
				_fallbackPressOperationHandler = new PressOperationHandler(
					pressOperation,
					() => {
						// On press fallback
						_objectInteractionHelper = _objectToGrab.GetComponent<ObjectInteractionHelper>();
						// The interaction helper is added only on the VR path, so on other
						// platforms it may be missing here.
						if (_objectInteractionHelper != null) _objectInteractionHelper.ChangedOwner(false);
						RequestFinish(true);
					}
				);
				// Returning here skips all VR-only setup, so the highlighter, placement indicator
				// and hand pose overrider stay null. Finish and OnReadyToFinishChanged allow for
				// that.
				await _fallbackPressOperationHandler.ExecuteStart(procedurePlayer, finishQuickly, AutoFinish);
				return;
			}

			_mustHoldGrabbable = Operation.MustHoldGrabbable ?? false;
			if (_mustHoldGrabbable && _grabbableController != null) {
				// Finish removes this subscription under the same condition.
				_grabbableController.GrabbableUpdated += OnGrabbableUpdated;
			}

			//get Highlighter
			GrabbableHighlighter = _objectToGrab.GetComponent<Highlighter>();

			// This is read before the handler adds its own Highlighter, so it refers to a
			// component already on the target.
			if (GrabbableHighlighter != null) {
				GrabbableHighlighter.UpdateBlockDrawing(true, true);
			}

			// Add handpose override
			_handPoseOverrider = _objectToGrab.AddComponent<MRTK_HandPoseOverrider>();

			_handPoseOverrider.Setup(HandPose.Todo, Operation.HandPoseType, new List<HandPose>() { HandPose.Todo }, false);

			_highlightSettings = procedurePlayer.HighlightSettings;
			_highlighter = _objectToGrab.AddComponent<Highlighter>();

			// Setup the highlight settings for this object
			var overrides = Operation.GetOverridenSettings(_procedurePlayer.State.Procedure);
			// The socket highlight is forced off whatever the procedure's overrides say.
			overrides.ShowHighlightSocket = false;
			_highlighter.SetupSettings(overrides, Operation.HighlightOffset,
				ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, procedurePlayer));

			// Get the placement indicator with the correct settings (or null when non VR)
			_placementIndicator = _highlighter.SetupHighlightPlacementIndicator(_highlightSettings, true) as InteractivePlacementIndicator;

			// Setup for the placement indicator to update the position during any movements
			_placementIndicator?.CompleteSetup(false, _objectToGrab.transform,
				sliderAxis, Operation.Distance < 0f);

			// EnsureComponent reuses an existing helper if the target has one. In VR, Finish
			// destroys it.
			_objectInteractionHelper = _objectToGrab.EnsureComponent<ObjectInteractionHelper>();

			_objectInteractionHelper.Setup(
				procedurePlayer,
				_objectToGrab,
				_highlighter,
				_highlightSettings,
				true,
				false, PressOperation.PressInteractionType.Grab,
				(pointer) => { OnInteractionStarted(pointer); },
				(bool ended) => { OnInteractionEnded(ended); },
				() => {
					// The hover state is remembered so that OnGrabbableUpdated can leave indicator
					// hover when the object is held without being hovered.
					_hoveringTarget = true;
					if (_placementIndicator != null) _placementIndicator.OnHoverEnter();
				},
				() => {
					_hoveringTarget = false;
					if (_placementIndicator != null) _placementIndicator.OnHoverExit();
				}
				, null, false
			);

			_highlighter.EnableRegular(_highlightSettings);

			// Only show the regular impulse if the target is not grabbable already
			if (_grabbableController != null && !_grabbableController.IsGrabbed && _mustHoldGrabbable) {
				// Force to highlight the area that has to be grabbed first
				_highlighter.UpdateBlockDrawing(true, true);
				// This runs only when the step requires holding a grabbable that is not yet
				// grabbed.
				_objectInteractionHelper.UpdateNearGrabbablesState(false);
			}
		}

		/// <summary>
		/// Releasing the object clears readiness. Together with the _grabbed check, readiness holds
		/// only while the object is held at its destination.
		/// </summary>
		private void OnInteractionEnded(bool ended) {
			_grabbed = false;
			RequestReadyToFinish(false);
		}

		/// <summary>
		/// Finish releases this tracking request.
		/// </summary>
		private void OnInteractionStarted(IMixedRealityPointer pointer) {
			// request tracking for operation target
			NetworkRegistry.Instance.RequestTracking(_procedurePlayer.ProcedureId, Operation.Target);

			_grabbed = true;
		}

		/// <summary>
		/// Example: start local position (0,1,0), Axis Y and Distance 0.3 give a desired position
		/// of (0,1.3,0) and the mask 0b0101. Each axis has its own constraint mask.
		/// </summary>
		void GetPosition(out Vector3 startPosition,
			out Vector3 axis,
			out AxisFlags constrainedAxes) {
			var transform = _objectToGrab.transform;
			startPosition = transform.localPosition;
			_desiredPosition = startPosition;
			switch (Operation.Axis) {
				case TransformOperation.TransformAxis.X:
					constrainedAxes = (AxisFlags)0b0110;
					axis = Vector3.right;
					_desiredPosition += Vector3.right * Operation.Distance;

					break;

				case TransformOperation.TransformAxis.Y:
					constrainedAxes = (AxisFlags)0b0101;
					axis = Vector3.up;
					_desiredPosition += Vector3.up * Operation.Distance;
					break;

				case TransformOperation.TransformAxis.Z:
				// Any axis value other than X or Y is treated as Z.
				default:
					constrainedAxes = (AxisFlags)0b0011;
					axis = Vector3.forward;
					_desiredPosition += Vector3.forward * Operation.Distance;
					break;
			}
		}

		void SetupProgressActions(CancellationToken finishQuickly) {
			if (Operation.OnProgressActions == null) {
				return;
			}

			//Handle local progress actions
			foreach (var configurationAction in Operation.OnProgressActions) {
				// The handler type comes from the action and is built by reflection with the
				// action as its constructor argument. An entry whose handler is not a
				// BaseConfigurationActionHandler is logged and skipped.
				if (Activator.CreateInstance(configurationAction.GetHandler(), configurationAction) is not BaseConfigurationActionHandler actionHandler) {
					Debug.LogError($"[{nameof(TransformOperation)}] Failed to create {nameof(BaseConfigurationActionHandler)} instance for {configurationAction.Type}");
					continue;
				}

				if (!configurationAction.CanProgress && configurationAction.OnProgressFireValue == null) {
					Debug.LogError($"[{nameof(TransformOperation)}] Operation contains {nameof(Operation.OnProgressActions)} that do not support progress and does not have a {nameof(ConfigurationAction.OnProgressFireValue)} property");
					continue;
				}

				actionHandler.UseProgress = true;
				// Invoke the handler. Note: We don't have to wait with 'await' to activate the progress of the handlers
				actionHandler.Invoke(_procedurePlayer, finishQuickly);
				_progressActionHandlers.Add(actionHandler);
			}
		}

		/// <summary>
		/// The block drawing follows the hold state. If the object is held while the pointer is not
		/// hovering the target, the indicator's hover is ended.
		/// </summary>
		private void OnGrabbableUpdated(bool held, IMixedRealityPointer pointer) {
			_highlighter.UpdateBlockDrawing(!held, true);
			_placementIndicator?.Show();
			_objectInteractionHelper?.UpdateNearGrabbablesState(held);

			if (held && !_hoveringTarget) {
				_placementIndicator?.OnHoverExit();
			}
		}

		public override void OnReadyToFinishChanged(bool ready, bool allReady) {
			// Once a fallback press handler exists, readiness goes only to that handler, and the
			// base class and placement indicator are not updated.
			_fallbackPressOperationHandler?.OnReadyToFinishChanged(ready, allReady);

			if (_fallbackPressOperationHandler != null) {
				return;
			}

			base.OnReadyToFinishChanged(ready, allReady);
			_placementIndicator?.SetCompletion(ready);
		}

		/// <summary>
		/// Cleanup runs first: helper ownership, the fallback handler, the highlights, the
		/// listener, the subscription and the tracking. After that the constraints are destroyed,
		/// and only then does the optional animation run before base.Finish.
		/// </summary>
		public override async Task Finish(PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken) {
			if (_placementIndicator != null)
				_placementIndicator.ShowCircleIndicator = false;

			// Stop the object interaction helper
			_objectInteractionHelper?.ChangedOwner(false);

			// Finish the fall back press operation and destroy the component
			_fallbackPressOperationHandler?.CleanUp(onlyCleanup);

			_highlighter?.DisableAll(true);

			//Just to double check everything is released, maybe the actions fails
			Debug.Log(" Operation Target Transform Release " + Operation.Target);

			if (_transformOperationListener != null) {
				UnityEngine.Object.Destroy(_transformOperationListener);
			}
			if (_mustHoldGrabbable && _grabbableController != null) {
				_grabbableController.GrabbableUpdated -= OnGrabbableUpdated;
			}
			// Notify the network registry that the operation target is no longer need to track
			NetworkRegistry.Instance.ReleaseTracking(_procedurePlayer.ProcedureId, Operation.Target);

			// Destroy if needed
			if (_destroyGrabbable) {
				// _grabbableController is not null here, because _destroyGrabbable is set only
				// after a controller was found on the target.
				_grabbableController.ForceDestroy();
			}
			else if (PlatformSpecificSetup.Instance.PlatformType == PlatformState.Type.VR) {
				// Don't destroy when in VR as it's now being used for hand poses => destroyed when destroying object
				UnityEngine.Object.Destroy(_objectInteractionHelper);
				UnityEngine.Object.Destroy(_highlighter);
				UnityEngine.Object.Destroy(_handPoseOverrider);
			}
			// Destroying the constraints before the animation keeps them from acting on the
			// animated move.
			UnityEngine.Object.Destroy(_moveAxisConstraint);
			if(_rotationAxisConstraint != null) {
				UnityEngine.Object.Destroy(_rotationAxisConstraint);
			}
			
			// Animate the transform when we finished the operation, when we are doing a back operation we should not animate
			if (!onlyCleanup) {
				// A cleanup-only finish leaves the object where it is.
				await AnimateTransform(platform, cancellationToken);
			}

			Debug.Log(" Operation Target " + Operation.Target + " Transform Destroy " + cancellationToken.IsCancellationRequested);

			// Invoke the finish on the base
			await base.Finish(platform, onlyCleanup, cancellationToken);
		}

		async Task AnimateTransform(PlatformState.Type platform, CancellationToken cancellationToken) {
			// Quick autoplay animates in 0 s; otherwise DeadZoneDuration applies, or 0.25 s when
			// it is null. Example: autoplay on and not quick, DeadZoneDuration null, so duration
			// is 0.25.
			var duration = _procedurePlayer.IsAutoPlaying != ProcedurePlayer.AutoPlayMode.Quick ? Operation.DeadZoneDuration ?? 0.25f :
				0;

			if (_procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Off && platform != PlatformState.Type.VR) {
				duration = Operation.NonVRCompletionDuration ?? 1f;
			}

			var transformConfigurationAction = new TransformConfigurationAction {
				Position = _desiredPosition,
				Duration = duration
			};

			var done = false;
			var time = 0f;
			if (_objectToGrab == null) {
				return;
			}
			// The object's parent is passed here. The done callback or cancellation ends the loop
			// below.
			TransformController.Setup(_objectToGrab, _objectToGrab.transform.parent.gameObject, transformConfigurationAction, _procedurePlayer, cancellationToken, false, () => done = true);

			while (!done && !cancellationToken.IsCancellationRequested) {
				time += Time.deltaTime;
				// Mathf.Lerp clamps its factor, so a zero duration gives 1 at once. Example:
				// _latestProgress 0.6, duration 0.25 and time 0.1 give 0.6 + 0.4 × 0.4 = 0.76.
				var progress = Mathf.Lerp(_latestProgress, 1f, time / duration);

				// Update the progress for all the progress handlers
				foreach (var actionHandler in _progressActionHandlers) {
					actionHandler.UpdateProgress(progress, false);
				}

				await Task.Yield();
			}

			// A final call with the completion flag set runs even when cancellation ended the loop
			// early.
			foreach (var actionHandler in _progressActionHandlers) {
				actionHandler.UpdateProgress(1, true);
			}
		}

		void OnProgressUpdated(float progress, bool destinationReached) {
			_latestProgress = progress;
			foreach (var actionHandler in _progressActionHandlers) {
				actionHandler.UpdateProgress(progress, false);
			}

			// Reaching the destination counts only while the object is grabbed, so every update
			// either sets or clears readiness.
			var newMoveCompleteState = destinationReached && _grabbed;

			if (newMoveCompleteState) {
				RequestReadyToFinish(true);
			}
			else {
				RequestReadyToFinish(false);
			}
		}

		public override void SilentExecuteMainBody(ProcedurePlayer player) {
			var record = player.History.GetOperationRecord(Operation, true);

			_objectToGrab = player.ReferenceManager.GetGameObject(Operation.Target, true);

			if (_objectToGrab == null) return;
			// The rollback is registered before the object is moved so that history can restore
			// the original transform.
			record.RollbackActions.Add(new RevertTransform(_objectToGrab.transform));

			player.TransformsChanged = true;
			// This call is made only for its side effect of setting _desiredPosition.
			GetPosition(
				out _,
				out _,
				out _);

			_objectToGrab.transform.localPosition = _desiredPosition;
		}

	}
}
