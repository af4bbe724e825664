/*
 * Drives an MRTK bounds control for one viewer so that its box, handles and grab colliders fit
 * whatever media the viewer shows. On the first enable it caches sibling components, subscribes to
 * viewer, permission, content-space and pointer events, and reads the procedure mode. On every
 * enable it subscribes to the anchor-alignment state. When media loads, MediaContentLoaded picks
 * box and handle configurations by viewer kind. SetupBounds then sizes colliders through one of
 * the FixBounds methods, and SetInteractionEnabledState applies permission and alignment gating,
 * either re-running SetupBounds or calling TurnOffInteraction. The cached viewer, the
 * depth-normalising flag read in LateUpdate and the environment flag are shared between these
 * paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Unity.Profiling;
using Unity.Profiling.LowLevel;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.Common.Multiplayer;
using BelvoTo.Utilities;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using global::Pelberia.Common.Procedures;
using global::Synergy.SynergyAppState;
using global::Synergy.StateManager;
using BelvoTo.Synergy.Common;
using BelvoTo.Synergy.Common.MRTKIntegration;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    /// <summary>
    /// Handle MRTK specific updates. The boundsOverride handles the updates to the Viewers Handles.
    /// </summary>
    [RequireComponent(typeof(BoundsControlOverride))]
    public class MRTK_Bounds_Override : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Read by FixBounds2D, FixBounds3D, FixBoundsProcedure and FixBoundsTextViewer to decide
        /// whether CorrectViewerHandles runs after the bounds are sized.
        /// </summary>
        [SerializeField]
        [Tooltip("When enabled corrects the collider shape of the bounding box scale, " +
                 "translate and rotate handles to best fit the shape. Disable this if you have a custom shape.")]
        private bool _correctHandleColliderOnMediaLoad = true;

        /// <summary>
        /// Resolved with LayerMask.NameToLayer in OnBoundingboxRigUpdated for every scale, rotation
        /// and translation handle and for each of their direct children.
        /// </summary>
        [Header("Viewer Handles")]
        [Tooltip("What layer to place the MRTK handles under")]
        [SerializeField]
        private string _MRTKHandlesLayer;

        /// <summary>
        /// When true, FixBounds3D raises the MinMaxScaleConstraint minimum so the model cannot
        /// shrink below its content's minimum size. A MinMaxScaleConstraint must then be present on
        /// this object, since it is fetched without a null check.
        /// </summary>
        [SerializeField] private bool _limitMinSizeToGlobalMinimum;

        /// <summary>
        /// Initialized on the first enable for every viewer kind, but its change event is only
        /// handled when this is a content viewer.
        /// </summary>
        [Header("Permission")]
        [SerializeField]
        private SynergyPermission _boundingBoxPermission;

        /// <summary>
        /// Used for 3D viewers when gizmo interaction is off; 2D viewers keep whatever box
        /// configuration is already assigned.
        /// </summary>
        [Header("Box Display Configurations")]
        [SerializeField]
        private BoxDisplayConfiguration _defaultBoxDisplayConfig;

        /// <summary>
        /// Assigned only when the loaded viewer is a ProcedureViewer.
        /// </summary>
        [SerializeField]
        private BoxDisplayConfiguration _procedureBoxDisplayConfig;

        /// <summary>
        /// Assigned for 3D viewers that are neither procedure nor measurement viewers while gizmo
        /// interaction is enabled.
        /// </summary>
        [SerializeField]
        private BoxDisplayConfiguration _gizmoInteractionBoxDisplayConfig;

        /// <summary>
        /// Measurement handle viewers get this together with the other empty configurations, so
        /// they show no box handles.
        /// </summary>
        [SerializeField]
        private BoxDisplayConfiguration _emptyBoxdisplayConfiguration;

        /// <summary>
        /// Shared by 2D viewers and procedure viewers.
        /// </summary>
        [Header("Translation Handles Configurations")]
        [SerializeField]
        private TranslationHandlesConfiguration _2DTranslationHandlesConfiguration;

        /// <summary>
        /// Used for generic 3D viewers in both the gizmo and the default branch.
        /// </summary>
        [SerializeField]
        private TranslationHandlesConfiguration _3DTranslationHandlesConfiguration;

        /// <summary>
        /// Paired with the other empty configurations for measurement handle viewers.
        /// </summary>
        [SerializeField]
        private TranslationHandlesConfiguration _emptyTranslationHandlesConfiguration;

        /// <summary>
        /// For 2D viewers only the Y rotation handle can be shown, and only while bounding box
        /// handles are enabled.
        /// </summary>
        [Header("Rotation Handles Configurations")]
        [SerializeField]
        private RotationHandlesConfiguration _2DRotationHandlesConfiguration;

        [SerializeField]
        private RotationHandlesConfiguration _3DRotationHandlesConfiguration;
        
        /// <summary>
        /// Procedure viewers use this rotation set together with the 2D translation set.
        /// </summary>
        [SerializeField]
        private RotationHandlesConfiguration _procedureRotationHandlesConfiguration;
        
        [SerializeField]
        private RotationHandlesConfiguration _emptyRotationHandlesConfiguration;

        /// <summary>
        /// 2D viewers never replace the current scale configuration; they only toggle
        /// ShowScaleHandles on it.
        /// </summary>
        [Header("Scale Handles Configurations")]
        [SerializeField]
        private ScaleHandlesConfiguration _defaultScaleHandlesConfiguration;
        
        [SerializeField]
        private ScaleHandlesConfiguration _procedureScaleHandlesConfiguration;

        [SerializeField]
        private ScaleHandlesConfiguration _emptyScaleHandlesConfiguration;

        /// <summary>
        /// When false, no ViewerRoot is fetched and no viewer events are subscribed, so _viewerRoot
        /// stays null and the pointer and alignment handlers skip viewer work.
        /// </summary>
        [Header("Settings")] 
        [SerializeField]
        private bool _isContentViewer = true;

        /// <summary>
        /// Only assigned on content viewers; several helpers such as IsProcedureViewer and the
        /// permission handler dereference it without a null check.
        /// </summary>
        private ViewerRoot _viewerRoot;
        private BoundsControlOverride _boundsControlOverride;
        private BoxCollider _boxCollider;
        private ObjectManipulatorOverride _objectManipulator;
        private ObjectInteractionManager _objectInteractionManager;
        /// <summary>
        /// Found in children and may be null; SetModelViewerObjectManipulatorInputMask checks for
        /// that.
        /// </summary>
        private MRTK_ObjectManipulatorInputMask _objectManipulatorInputMask;

        // Set privately for disabling interaction opposed to disabling component
        private bool _hasRunSetup;
        /// <summary>
        /// Captured once during setup. While true, SetupBounds turns interaction off for
        /// non-procedure viewers and FixBounds3D treats model viewers like environments.
        /// </summary>
        private bool _isProcedureEditor;

        /// <summary>
        /// Refreshed by MediaContentLoaded and as a side effect of IsProcedureViewer. SetupBounds
        /// does nothing while it is null.
        /// </summary>
        private IViewer _loadedViewer;
        /// <summary>
        /// Latched true by FixBounds3D for environment, environment-locked or procedure-editor
        /// models. After that MediaContentLoaded returns early and pointer events are ignored;
        /// nothing here clears it.
        /// </summary>
        [HideInInspector] public bool IsEnvironmentViewer;
        /// <summary>
        /// Result of the last SetInteractionEnabledState call, read by OnViewerLocked to decide
        /// whether a running manipulation must be ended.
        /// </summary>
        private bool _hasPermissionAndContentShown;
        private ProcedureManagerState _procedureManagerState;
        private AnchorAlignmentState _alignmentState;
        /// <summary>
        /// Last value from the viewer's lock event, used by OnViewerLocked's branching.
        /// </summary>
        private bool _locked;
        #endregion

        #region Unity Lifecycle
        //NOTE Synergy Change
        private bool _normalizeZ;
        /// <summary>
        /// World-space depth for flat bounds. It is divided by lossyScale.z to get the local size,
        /// e.g. 0.01 / 2 = 0.005 local, which is still 0.01 in the world.
        /// </summary>
        private const float DefaultZ = 0.01f;
        private const float MinimumZ = 0.001f;
        /// <summary>
        /// Async void, so the code after each await resumes on a later frame and the caller does
        /// not wait for it. The alignment subscription is made on every enable and removed only by
        /// ClearAllSubscriptions in OnDestroy.
        /// </summary>
        private async void OnEnable()
        {
            if (!_hasRunSetup)
            {
                // Store components
                _boundsControlOverride = GetComponent<BoundsControlOverride>();
                // These are fetched from this same object; later methods use them without null
                // checks, so a BoxCollider and an ObjectManipulatorOverride must be present.
                _boxCollider = GetComponent<BoxCollider>();
                _objectManipulator = GetComponent<ObjectManipulatorOverride>();
                _objectManipulatorInputMask = GetComponentInChildren<MRTK_ObjectManipulatorInputMask>();
                _objectInteractionManager = MonoSingleton<ObjectInteractionManager>.Instance;
                
                if (_isContentViewer)
                {
                    // Subscribe to event
                    _viewerRoot = GetComponent<ViewerRoot>();
                    // Both the loading-start and the loaded event run MediaContentLoaded, so
                    // configuration and bounds setup happen at load start and again once the
                    // content is in.
                    _viewerRoot.OnMediaLoadingStarting += MediaContentLoaded;
                    _viewerRoot.OnMediaContentLoaded += MediaContentLoaded;
                    _viewerRoot.OnContentShow += ViewerRoot_OnContentShow;
                    _viewerRoot.OnLockChanged += OnViewerLocked;
                    _boundsControlOverride.OnPointerEnter += BoundsControlOverrideOnPointerEnter;
                    // Lets a permission change re-run the enable/disable decision without waiting
                    // for a new media load.
                    _boundingBoxPermission.PermissionStateChanged += BoundingBoxPermission_PermissionStateChanged;
                }

                // Runs for every viewer kind, independently of the content-viewer subscriptions
                // above.
                _boundingBoxPermission.Initialize();
                // The rig is rebuilt by the bounds control; each rebuild re-layers the handles and
                // re-runs SetupBounds, because sizes can only be applied after the rig exists.
                _boundsControlOverride.OnRigUpdated += OnBoundingboxRigUpdated;
                _boundsControlOverride.OnPointerExit += BoundsControlOverrideOnPointerExit;
                // NOTE For model measurement viewer enter
                MonoSingleton<ContentSpaceManager>.Instance.ContentSpaceLoadedAnchorsSnapped +=
                    OnContentSpaceLoadedAnchorsSnapped_SetInteractionEnabledState;

                _procedureManagerState = await SynergyStateManager.GetSingletonAsync<ProcedureManagerState>(this);
                // The mode is read once here; later changes to ProcedureMode are not picked up by
                // this component.
                _isProcedureEditor = _procedureManagerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit;
                
                _hasRunSetup = true;
            }
            // Until this await completes, _alignmentState is null, which
            // SetInteractionEnabledState treats as not aligning.
            _alignmentState = await SynergyStateManager.GetSingletonAsync<AnchorAlignmentState>(this);
            SynergyStateManager.Subscribe<MRTK_Bounds_Override>(this, AlignmentStateChange, _alignmentState.AlignmentState);
        }
        
        
        /// <summary>
        /// While aligning, the bounds collider is disabled; once aligned it is re-enabled. Other
        /// states leave it untouched. The interaction state is then recomputed, and that
        /// recomputation turns interaction off again during aligning.
        /// </summary>
        private void AlignmentStateChange()
        {
            var alignmentStateValue = _alignmentState.AlignmentState.Value;
            if (alignmentStateValue == AnchorAlignmentState.EAlignmentState.aligning)
            {
                if (_boundsControlOverride.BoundsOverride != null)
                {
                    _boundsControlOverride.BoundsOverride.enabled = false;
                }
            }
            else if (alignmentStateValue == AnchorAlignmentState.EAlignmentState.aligned)
            {
                if (_boundsControlOverride.BoundsOverride != null)
                {
                    _boundsControlOverride.BoundsOverride.enabled = true;
                }
            }

            if (_viewerRoot != null)
            {
                // Skipped for non-content viewers because _viewerRoot is never assigned for them.
                SetInteractionEnabledState(PermissionManager.HasPermission(_boundingBoxPermission), _viewerRoot.ContentShown);
            }
        }
        /// <summary>
        /// Event to check the glass is toggled or not
        /// </summary>
        /// <param name="locked"> locked state of the glass. </param>
        private void OnViewerLocked(bool locked)
        {
            // Stored first because IsProcedureViewer and the conditions below read _locked rather
            // than the parameter.
            _locked = locked;
            //When in locked procedure mode, don't make all other active boundsControlOverrides to false
            //Otherwise the previously selected, unlocked, active viewer will disable the locked viewers
            if (_objectInteractionManager != null && _objectInteractionManager.GetActiveBoundsControlOverride() != null &&
                (!IsProcedureViewer() || !_locked))
            {
                _boundsControlOverride.Active = !_locked && _objectInteractionManager.GetActiveBoundsControlOverride() == _boundsControlOverride;
            }
            else
            {
                // When unlocked and no override is active, Active is left unchanged.
                if (locked)
                {
                    _boundsControlOverride.Active = !_locked;
                }
            }

            //NOTE Synergy Change
            bool interactionEnabled = !IsActiveWebBrowser() && (!IsProcedureViewer() || !_locked);
            if (_boundsControlOverride.BoundsOverride != null)
            {
                _boundsControlOverride.BoundsOverride.enabled = interactionEnabled;
            }

            // Requires an InteractionController on this object; GetComponent is not null-checked.
            GetComponent<InteractionController>().InteractionAllowed = interactionEnabled;
            // Environment viewers keep their manipulator untouched because FixBounds3D has already
            // disabled it.
            if (!IsEnvironmentViewer)
            {
                // Manipulation should run only when unlocked and when the last permission check
                // passed. If the manipulator's enabled state disagrees, any running manipulation
                // is ended, but its enabled flag is not changed here.
                bool enableObjectManipulator = !_locked &&
                                               _hasPermissionAndContentShown;
                _objectManipulator.Locked = _locked;
                if (_objectManipulator.enabled != enableObjectManipulator)
                {
                    _objectManipulator.ForceEndManipulation();
                }
            }

            // Procedure viewers additionally gate manipulator input by the lock.
            if (IsProcedureViewer())
            {
                _objectManipulator.AllowInteractions = !locked;
            }
        }

        /// <summary>
        /// Reads the cached _loadedViewer, so it answers for the viewer seen by the last
        /// MediaContentLoaded or IsProcedureViewer call; any non-browser viewer gives false.
        /// </summary>
        private bool IsActiveWebBrowser()
        {
            var webBrowserViewer = _loadedViewer as WebBrowserViewer;
            if (webBrowserViewer == null)
            {
                return false;
            }

            return webBrowserViewer.GetBrowserRole() == WebBrowserViewer.WebBrowserRole.Browser;
        }

        /// <summary>
        /// Overwrites _loadedViewer with the viewer root's current viewer before testing. When
        /// there is no viewer yet, it falls back to the pending ContentViewerSetup type.
        /// </summary>
        private bool IsProcedureViewer()
        {
            // NOTE The ViewerRoot._shownViewer is not properly clear when the new laoder is loaded
            // so the viewer is still the old one, which was causing the locked/unlocked state to look for the 
            // wrong viewer.
            _loadedViewer = _viewerRoot.Viewer;
            bool isProcedureViewer = false;
            if (_loadedViewer != null)
            {
                isProcedureViewer = _loadedViewer is ProcedureViewer;
            }
            else if (_viewerRoot.ContentViewerSetup != null)
            {
                isProcedureViewer = _viewerRoot.ContentViewerSetup != null && _viewerRoot.ContentViewerSetup is ProcedureViewerSetup;
            }

            return isProcedureViewer;
        }

        /// <summary>
        /// Same viewer-then-setup fallback as IsProcedureViewer, but _loadedViewer is not refreshed
        /// here.
        /// </summary>
        private bool IsMeasurementHandleViewer()
        {
            if (_viewerRoot.Viewer != null)
            {
                return _viewerRoot.Viewer != null && _viewerRoot.Viewer is MeasurementHandleViewer;
            }
            else
            {
                return _viewerRoot.ContentViewerSetup != null &&
                       _viewerRoot.ContentViewerSetup is MeasurementViewerSetup;
            }
        }

        private void OnDisable()
        {
            // Ends any running manipulation so a disabled viewer does not keep following a hand or
            // pointer.
            _objectManipulator.ForceEndManipulation();
        }

        /// <summary>
        /// Mirrors the subscriptions made on the first enable; the viewer-root handlers only exist
        /// when _viewerRoot was assigned.
        /// </summary>
        private void OnDestroy()
        {
            if (_viewerRoot != null)
            {
                _viewerRoot.OnLockChanged -= OnViewerLocked;
                _viewerRoot.OnMediaLoadingStarting -= MediaContentLoaded;
                _viewerRoot.OnMediaContentLoaded -= MediaContentLoaded;
                _viewerRoot.OnContentShow -= ViewerRoot_OnContentShow;
                _boundsControlOverride.OnPointerEnter -= BoundsControlOverrideOnPointerEnter;
            }

            // Removed for every viewer; removing a handler that was never added is a no-op for C#
            // events.
            _boundingBoxPermission.PermissionStateChanged -= BoundingBoxPermission_PermissionStateChanged;
            _boundsControlOverride.OnRigUpdated -= OnBoundingboxRigUpdated;
            _boundsControlOverride.OnPointerExit -= BoundsControlOverrideOnPointerExit;
            // SafeInstance is used so teardown does not depend on the singleton still existing.
            if (MonoSingleton<ContentSpaceManager>.SafeInstance != null)
            {
                // NOTE For model measurement viewer enter
                MonoSingleton<ContentSpaceManager>.SafeInstance.ContentSpaceLoadedAnchorsSnapped -=
                    OnContentSpaceLoadedAnchorsSnapped_SetInteractionEnabledState;
            }

            // Drops the alignment subscriptions added on each enable.
            SynergyStateManager.ClearAllSubscriptions(this);
        }
        #endregion

        #region Other lifecycle methods
        /// <summary>
        /// Moves every scale, rotation and translation handle and its direct children, not deeper
        /// descendants, onto the configured layer, then sizes the bounds.
        /// </summary>
        private void OnBoundingboxRigUpdated()
        {
            // Update all scale handles
            foreach (var transform in _boundsControlOverride.GetScaleHandles.Handles)
            {
                // The handle lists hold Transforms; the cast gives access to gameObject and to
                // child enumeration.
                var component = transform as Component;
                component.gameObject.layer = LayerMask.NameToLayer(_MRTKHandlesLayer);
                // Enumerating a Transform yields its direct children only.
                foreach (var childTransform in component.transform)
                {
                    (childTransform as Transform).gameObject.layer = LayerMask.NameToLayer(_MRTKHandlesLayer);
                }
            }

            // Update all rotation handles
            foreach (var transform in _boundsControlOverride.GetRotationHandles.Handles)
            {
                var component = transform as Component;
                component.gameObject.layer = LayerMask.NameToLayer(_MRTKHandlesLayer);
                foreach (var childTransform in component.transform)
                {
                    (childTransform as Transform).gameObject.layer = LayerMask.NameToLayer(_MRTKHandlesLayer);
                }
            }

            // Update all translation handles
            foreach (var transform in _boundsControlOverride.GetTranslationHandles.Handles)
            {
                var component = transform as Component;
                component.gameObject.layer = LayerMask.NameToLayer(_MRTKHandlesLayer);
                foreach (var childTransform in component.transform)
                {
                    (childTransform as Transform).gameObject.layer = LayerMask.NameToLayer(_MRTKHandlesLayer);
                }
            }

            // Size, position and rotation cant be set until the rig has updated.
            SetupBounds();
        }

        #endregion


        ///<summary>
        /// Handle setting the interaction enabled state.
        ///</summary>
        /// <param name="hasPermission"> if user has permission to enable bounds interaction.</param>
        /// <param name="contentShown"> is laoded media content visibility state.</param>
        private void SetInteractionEnabledState(bool hasPermission, bool contentShown)
        {
            // The incoming visibility is replaced with true, so only permission and alignment
            // decide the branch below.
            contentShown = true;//NOTE Synergy Change
            // Null-safe because the alignment state arrives asynchronously after OnEnable.
            bool isAligning = _alignmentState != null && _alignmentState.AlignmentState.Value == AnchorAlignmentState.EAlignmentState.aligning;
            if (hasPermission && contentShown && !isAligning)
            {
                _hasPermissionAndContentShown = true;
                // Bounds are rebuilt before the input mask is lifted so the manipulator acts on
                // correctly sized colliders.
                SetupBounds();
                SetModelViewerObjectManipulatorInputMask(false);
            }
            else
            {
                _hasPermissionAndContentShown = false;
                // Also raises the model viewer input mask via TurnOffInteraction.
                TurnOffInteraction();
            }

            // Applied after either branch, so measurement viewers never get two-hand manipulation.
            if (IsMeasurementHandleViewer())
            {
                _objectManipulator.AllowTwoHandInteractions = false;
            }
        }

        /// <summary>
        /// Re-evaluates interaction once anchors snap after a content space loads; non-content
        /// viewers have no viewer root and are skipped.
        /// </summary>
        private void OnContentSpaceLoadedAnchorsSnapped_SetInteractionEnabledState(ContentSpace contentSpace)
        {
            if (_viewerRoot == null)
            {
                return;
            }
            bool hasPermission = PermissionManager.HasPermission(_boundingBoxPermission);
            bool contentShown = _viewerRoot.ContentShown;
            SetInteractionEnabledState(hasPermission, contentShown);
        }

        #region Model lifecycle methods 
        /// <summary>
        /// Handle the core functionality of the script.
        /// </summary>
        /// <param name="viewerType"> Media type of the loaded content. </param>
        private void MediaContentLoaded(ContentType viewerType)
        {
            if (IsEnvironmentViewer)
            {
                return;
            }

            _loadedViewer = _viewerRoot.Viewer;
            if (_loadedViewer == null)
            {
                return;
            }

            // Taken before the branches so the 2D branch edits the existing scale configuration
            // instead of assigning a new one.
            var scaleHandleConfiguration = _boundsControlOverride.ScaleHandlesConfig;
            // Any non-3D viewer, including text viewers, takes this branch; only the Y rotation
            // handle may show, and it and the scale handles follow the global handle setting.
            if (!_loadedViewer.Is3DViewer())
            {
                _boundsControlOverride.TranslationHandlesConfig = _2DTranslationHandlesConfiguration;
                _boundsControlOverride.RotationHandlesConfig = _2DRotationHandlesConfiguration;
                _boundsControlOverride.RotationHandlesConfig.ShowHandleForX = false;
                _boundsControlOverride.RotationHandlesConfig.ShowHandleForY = ObjectManipulatorGizmo.IsBoundingBoxHandlesEnabled();
                _boundsControlOverride.RotationHandlesConfig.ShowHandleForZ = false;
                scaleHandleConfiguration.ShowScaleHandles = ObjectManipulatorGizmo.IsBoundingBoxHandlesEnabled();
            }
            else if (_loadedViewer is ProcedureViewer)
            {
                _boundsControlOverride.BoxDisplayConfig = _procedureBoxDisplayConfig;

                _boundsControlOverride.TranslationHandlesConfig = _2DTranslationHandlesConfiguration;
                _boundsControlOverride.RotationHandlesConfig = _procedureRotationHandlesConfiguration;
                _boundsControlOverride.ScaleHandlesConfig = _procedureScaleHandlesConfiguration;
            }
            else if (_loadedViewer is MeasurementHandleViewer)
            {
                _boundsControlOverride.BoxDisplayConfig = _emptyBoxdisplayConfiguration;
                _boundsControlOverride.TranslationHandlesConfig = _emptyTranslationHandlesConfiguration;
                _boundsControlOverride.RotationHandlesConfig = _emptyRotationHandlesConfiguration;
                _boundsControlOverride.ScaleHandlesConfig = _emptyScaleHandlesConfiguration;
                _boundsControlOverride.RotationHandlesConfig.ShowHandleForX = false;
                _boundsControlOverride.RotationHandlesConfig.ShowHandleForY = false;
                _boundsControlOverride.RotationHandlesConfig.ShowHandleForZ = false;
            }
            else
            {
                // Set custom content if editing is enabled when object interaction manager has been instantiated.
                if (ObjectManipulatorGizmo.IsGizmoInteractionEnabled())
                {
                    _boundsControlOverride.BoxDisplayConfig = _gizmoInteractionBoxDisplayConfig;

                    _boundsControlOverride.TranslationHandlesConfig = _3DTranslationHandlesConfiguration;
                    _boundsControlOverride.RotationHandlesConfig = _3DRotationHandlesConfiguration;
                    _boundsControlOverride.ScaleHandlesConfig = _defaultScaleHandlesConfiguration;

                    _boundsControlOverride.TranslationHandlesConfig.ShowHandleForX =
                        ObjectManipulatorGizmo.IsBoundingBoxHandlesEnabled();
                    _boundsControlOverride.TranslationHandlesConfig.ShowHandleForY =
                        ObjectManipulatorGizmo.IsBoundingBoxHandlesEnabled();
                    _boundsControlOverride.TranslationHandlesConfig.ShowHandleForZ =
                        ObjectManipulatorGizmo.IsBoundingBoxHandlesEnabled();
                    _boundsControlOverride.RotationHandlesConfig.ShowHandleForX =
                        ObjectManipulatorGizmo.IsBoundingBoxHandlesEnabled();
                    _boundsControlOverride.RotationHandlesConfig.ShowHandleForY =
                        ObjectManipulatorGizmo.IsBoundingBoxHandlesEnabled();
                    _boundsControlOverride.RotationHandlesConfig.ShowHandleForZ =
                        ObjectManipulatorGizmo.IsBoundingBoxHandlesEnabled();
                    _boundsControlOverride.ScaleHandlesConfig.ShowScaleHandles =
                        ObjectManipulatorGizmo.IsBoundingBoxHandlesEnabled();
                }
                else
                {
                    _boundsControlOverride.BoxDisplayConfig = _defaultBoxDisplayConfig;

                    _boundsControlOverride.TranslationHandlesConfig = _3DTranslationHandlesConfiguration;
                    _boundsControlOverride.RotationHandlesConfig = _3DRotationHandlesConfiguration;
                    _boundsControlOverride.ScaleHandlesConfig = _defaultScaleHandlesConfiguration;
                }
            }

            // Size, position and rotation cant be set until the rig has updated.
            SetupBounds();

            // Evaluated after SetupBounds; with permission, SetInteractionEnabledState calls
            // SetupBounds again.
            bool hasPermission = PermissionManager.HasPermission(_boundingBoxPermission);
            bool contentShown = _viewerRoot.ContentShown;
            SetInteractionEnabledState(hasPermission, contentShown);
        }

        /// <summary>
        /// Handle setting up the bounds size
        /// </summary>
        private void SetupBounds()
        {

            if (_loadedViewer == null)
            {
                return;
            }

            bool isProcedureViewer = _loadedViewer is ProcedureViewer;

            // Any 3D viewer stops LateUpdate from rewriting the collider depth.
            if (_loadedViewer.Is3DViewer())
            {
                _normalizeZ = false;
                if (isProcedureViewer)
                {
                    FixBoundsProcedure(_loadedViewer);
                }
                else if (IsMeasurementHandleViewer())
                {
                    FixBoundsMeasurement();
                }
                else
                {
                    FixBounds3D(_loadedViewer);
                }
            }
            else if (_loadedViewer is TextViewer)
            {
                FixBoundsTextViewer(_loadedViewer);
            }
            else
            {
                FixBounds2D(_loadedViewer);
            }

            // Runs after the per-kind sizing for every viewer kind, so it overrides the size just
            // set.
            if (ObjectManipulatorGizmo.IsGizmoInteractionEnabled())
            {
                FixBoundsGizmo(_loadedViewer);
            }

            // Procedure editor should only be able to add points to viewers, so EditorMode disable all interaction.
            if (_isProcedureEditor && !isProcedureViewer)
            {
                TurnOffInteraction();
            }
        }

        private void LateUpdate()
        {
            // Runs every frame after 2D or text bounds are set up, so the depth stays right while
            // the object is scaled. Setting up 3D bounds clears this flag.
            if (_normalizeZ)
            {
                // Example: lossyScale.z of 0.5 gives size.z 0.02, which is 0.01 in the world
                // again.
                var size = _boxCollider.size;
                size.z = DefaultZ / transform.lossyScale.z;
                _boxCollider.size = size;
            }
        }

        /// <summary>
        /// Shared by all flat viewers except text. It flattens the bounds, sizes the collider to
        /// the viewer with a fixed world depth, freezes rotation and enables the manipulator.
        /// </summary>
        private void FixBounds2D(IViewer viewer)
        {
            //NOTE Synergy Change
            _normalizeZ = true;

            var boundsSize = viewer.GetBoundsSize();
            // The viewer's own depth is replaced by the fixed depth converted to local space.
            boundsSize.z = DefaultZ / transform.lossyScale.z;

            // Flatten 2D viewer
            _boundsControlOverride.FlattenAxis = Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes.FlattenModeType.FlattenAuto;
            // The control is deactivated, the collider resized, activated once with the new size
            // and deactivated again, so it ends the method inactive.
            _boundsControlOverride.Deactivate();
            _boxCollider.enabled = true;
            _boxCollider.size = boundsSize;
            _boundsControlOverride.Active = true;
            _boundsControlOverride.Deactivate();
            // Requires a Rigidbody on this object; the lookup is not null-checked.
            GetComponent<Rigidbody>().freezeRotation = true;
            _objectManipulator.enabled = true;
            if (_correctHandleColliderOnMediaLoad)
            {
                // False selects the 2D rotation-handle collider correction.
                CorrectViewerHandles(false);
            }

            // The tether is hidden only when a grabbable already exists; none is added on this
            // path.
            if (GetComponent<Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable>() != null)
            {
                GetComponent<Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable>().ShowTetherWhenManipulating = false;
            }

            // Runs after CorrectViewerHandles so translation handles already carry the Move action
            // the axis assignment reads.
            AssignAxisEnumToHandles();
        }

        /// <summary>
        /// Sizes bounds for generic 3D viewers; only ModelViewer content gets colliders,
        /// constraints and grab setup. Environment, environment-locked or procedure-editor models
        /// are made non-interactive and lose their handle rig.
        /// </summary>
        private void FixBounds3D(IViewer viewer)
        {
            // Set flattenAxis to none (aka 3D flatten)
            if (_boundsControlOverride != null)
            {
                _boundsControlOverride.FlattenAxis = Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes.FlattenModeType.DoNotFlatten;
                _boundsControlOverride.Deactivate();
            }

            // Other 3D viewers stop here with only the flatten mode changed.
            var modelViewer = viewer as ModelViewer;
            if (modelViewer == null)
            {
                return;
            }

            // If the model viewer is the environment it should not be interactable.
            if (modelViewer.IsEnvironmentViewer || modelViewer.IsEnvironmentLocked || _isProcedureEditor)
            {
                _boxCollider.enabled = false;
                _objectManipulator.enabled = false;
                _boundsControlOverride.enabled = false;
                IsEnvironmentViewer = true;
                TurnOffInteraction();
                DestroyBounds();
                return;
            }

            // Enable object manipulator.
            _objectManipulator.enabled = true;
            GetComponent<Rigidbody>().freezeRotation = true;

            BoxCollider targetCollider;
            // A content-supplied collider becomes the bounds, and this object's collider is shrunk
            // to zero and disabled so it does not also catch input.
            if (modelViewer.ContentCollider != null)
            {
                targetCollider = modelViewer.ContentCollider;
                _boxCollider.size = Vector3.zero;
                _boxCollider.enabled = false;
            }
            else
            {
                // The model's pivot is treated as its base. For a bounds height of 2, the center y
                // is 1, so the box spans 0 to 2 above the pivot.
                targetCollider = _boxCollider;
                targetCollider.size = modelViewer.GetBoundsSize();
                targetCollider.center = new Vector3(0, targetCollider.size.y * 0.5f, 0);
                targetCollider.enabled = true;
            }

            if (_limitMinSizeToGlobalMinimum)
            {
                var scaleConstraint = GetComponent<MinMaxScaleConstraint>();
                float globalMinimum = scaleConstraint.ScaleMinimum;
                // A non-positive global minimum skips the adjustment.
                if (globalMinimum > 0)
                {
                    UpdateModelMinScale(targetCollider.size, modelViewer.MinContentSize, globalMinimum, scaleConstraint,
                        _boundsControlOverride.Target.transform);
                }
            }

            // The handles now wrap whichever collider was chosen above.
            _boundsControlOverride.BoundsOverride = targetCollider;
            // The grabbable is moved from this object to the collider's object, with the tether
            // hidden, if none is there.
            Destroy(GetComponent<Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable>());
            if (!targetCollider.GetComponent<Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable>())
            {
                targetCollider.gameObject
                    .AddComponent<Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable>()
                    .ShowTetherWhenManipulating = false;
            }

            // Deactivated after the override is assigned, so the rig is not left active on the new
            // collider.
            _boundsControlOverride.Deactivate();
            if (_correctHandleColliderOnMediaLoad)
            {
                CorrectViewerHandles(true);
            }

            AssignAxisEnumToHandles();
        }

        /// <summary>
        /// Procedure viewers use a collider on the viewer itself, added if missing, as the bounds.
        /// This object's collider is disabled. That collider is enabled only while the viewer root
        /// is unlocked, or always when there is no viewer root.
        /// </summary>
        private void FixBoundsProcedure(IViewer viewer)
        {
            // Set flattenAxis to none (aka 3D flatten)
            if (_boundsControlOverride != null)
            {
                _boundsControlOverride.FlattenAxis = Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes.FlattenModeType.DoNotFlatten;
                _boundsControlOverride.Deactivate();
            }

            _boxCollider.enabled = false; // Disable viewer boundsboxcollider
            _objectManipulator.enabled = true; // Needed for handles to work on model

            var procedureViewer = viewer as ProcedureViewer;
            var targetCollider = procedureViewer.EnsureComponent<BoxCollider>();
            _boundsControlOverride.BoundsOverride = targetCollider;
            targetCollider.enabled = _viewerRoot != null ? !_viewerRoot.IsLocked : true;
            var nearInteractionGrabbable =
                GetComponent<Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable>();
            // Runs only while this object still has a grabbable; after it is destroyed, later
            // calls skip the constraint setup.
            if (nearInteractionGrabbable != null)
            {
                Destroy(nearInteractionGrabbable);

                // Minimum and maximum both 1 pin the scale at 1, so procedures can be moved and
                // turned but not resized.
                const float MinimumScale = 1;
                var scaleConstraint = gameObject.EnsureComponent<MinMaxScaleConstraint>();
                scaleConstraint.ScaleMinimum = MinimumScale;
                scaleConstraint.ScaleMaximum = MinimumScale;

                // X and Z rotation are constrained, leaving rotation about Y.
                gameObject.EnsureComponent<RotationAxisConstraint>().ConstraintOnRotation = Microsoft.MixedReality.Toolkit.Utilities.AxisFlags.XAxis | Microsoft.MixedReality.Toolkit.Utilities.AxisFlags.ZAxis;
                targetCollider
                    .EnsureComponent<Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable>()
                    .ShowTetherWhenManipulating = false;
            }

            _boundsControlOverride.Deactivate();
            if (_correctHandleColliderOnMediaLoad)
            {
                CorrectViewerHandles(true);
            }

            AssignAxisEnumToHandles();
        }

        /// <summary>
        /// Measurement viewers only get the 3D flatten mode and an enabled manipulator; colliders
        /// and handle shapes are left as they are.
        /// </summary>
        private void FixBoundsMeasurement()
        {
            if (_boundsControlOverride != null)
            {
                _boundsControlOverride.FlattenAxis = Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes.FlattenModeType.DoNotFlatten;
                _boundsControlOverride.Deactivate();
            }

            _objectManipulator.enabled = true; // Needed for handles to work on model
        }

        /// <summary>
        /// The gizmos require a bounds to work. This will also prevent errors popping up when no content is present.
        /// </summary>
        private void FixBoundsGizmo(IViewer viewer)
        {
            // This writes the full viewer size including depth. For flat viewers, LateUpdate puts
            // the fixed depth back on the next frame because _normalizeZ is still set.
            _boxCollider.size = viewer.GetBoundsSize();
        }

        /// <summary>
        /// Runs the same steps in the same order as FixBounds2D for text viewers, including the
        /// fixed depth and the 2D handle correction.
        /// </summary>
        private void FixBoundsTextViewer(IViewer viewer)
        {
            //NOTE Synergy Change Based on the above Fix Bounds 2D
            _normalizeZ = true;

            var boundsSize = viewer.GetBoundsSize();
            boundsSize.z = DefaultZ / transform.lossyScale.z;

            // Flatten 2D viewer
            _boundsControlOverride.FlattenAxis = Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes.FlattenModeType.FlattenAuto;
            _boundsControlOverride.Deactivate();
            _boxCollider.enabled = true;
            _boxCollider.size = boundsSize;
            _boundsControlOverride.Active = true;
            _boundsControlOverride.Deactivate();
            GetComponent<Rigidbody>().freezeRotation = true;
            _objectManipulator.enabled = true;
            if (_correctHandleColliderOnMediaLoad)
            {
                CorrectViewerHandles(false);
            }

            if (GetComponent<Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable>() != null)
            {
                GetComponent<Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable>().ShowTetherWhenManipulating = false;
            }

            AssignAxisEnumToHandles();
        }

        /// <summary>
        /// Set so the content inside the model cant scale any smaller.
        /// </summary>
        /// <param name="modelSize"> Size of the model.</param>
        /// <param name="minSizeLimit"> Smallest size the model can shrink to.</param>
        /// <param name="minScale"> Minimum scale for manipulation.</param>
        /// <param name="scaleConstraint"> Unity component with min and max scale.</param>
        /// <param name="target"> The target modifies to modify the scale on. </param>
        private static void UpdateModelMinScale(Vector3 modelSize, Vector3 minSizeLimit, float minScale, MinMaxScaleConstraint scaleConstraint, Transform target)
        {
            var globalScale = new Vector3(
                minSizeLimit.x / modelSize.x,
                minSizeLimit.y / modelSize.y,
                minSizeLimit.z / modelSize.z);
            // The largest ratio wins, because that axis is the first to hit its limit. A zero
            // model size on an axis with a positive limit divides to infinity.
            float maxScale = Mathf.Max(new[] { globalScale.x, globalScale.y, globalScale.z });

            // The constraint is only ever raised here, never lowered.
            if (maxScale > minScale)
            {
                scaleConstraint.ScaleMinimum = maxScale;
                if (scaleConstraint.ScaleMaximum < maxScale)
                {
                    scaleConstraint.ScaleMaximum = maxScale + 1; // Just to be sure the max is always higher then min.
                }

                // Only the x component is compared; when it is below the minimum, the scale is
                // reset uniformly on all axes.
                if (target.localScale.x < maxScale)
                {
                    target.localScale = Vector3.one * maxScale;
                }
            }
        }

        #endregion

        #region Turn on/off functionality
        /// <summary>
        /// Disable interaction on the viewer, used when editing is not possible without destroying bounds override references.
        /// </summary>
        public void TurnOffInteraction()
        {
            _boxCollider.enabled = false;
            _objectManipulator.ForceEndManipulation();
            _boundsControlOverride.Deactivate();
            _objectManipulator.enabled = false;
            SetModelViewerObjectManipulatorInputMask(true);
        }
        #endregion

        /// <summary>
        /// Destroy all viewer handles from the viewer.
        /// </summary>
        private void DestroyBounds()
        {
            // The rig root holds all handles; once destroyed it is not rebuilt by this component.
            Transform rigRoot = _boundsControlOverride.GetRigRoot;
            if (rigRoot != null)
            {
                Destroy(rigRoot.gameObject);
            }
        }

        /// <summary>
        /// Enable or disable object manipulator input mask
        /// </summary>
        /// <param name="enable"> enable or disable input mask</param>
        private void SetModelViewerObjectManipulatorInputMask(bool enable)
        {
            // Only model viewers with a mask in their children are affected. The mask is enabled
            // when interaction is off and disabled when it is allowed.
            if (_loadedViewer is ModelViewer && _objectManipulatorInputMask != null)
            {
                _objectManipulatorInputMask.enabled = enable;
            }
        }

        /// <summary>
        /// Set the toggle state to the viewer root state.
        /// </summary>
        /// <param name="contentShown"></param>
        private void ViewerRoot_OnContentShow(bool contentShown)
        {
            // Called with the viewer root's show/hide value together with a fresh permission
            // query.
            var hasPermission = PermissionManager.HasPermission(_boundingBoxPermission);
            SetInteractionEnabledState(hasPermission, contentShown);
        }

        /// <summary>
        /// Handles changes in the permission state variable.
        /// </summary>
        /// <param name="hasPermission"></param>
        private void BoundingBoxPermission_PermissionStateChanged(bool hasPermission)
        {
            // Only subscribed for content viewers, so _viewerRoot is set when this runs.
            bool contentShown = _viewerRoot.ContentShown;
            SetInteractionEnabledState(hasPermission, contentShown);
        }

        /// <summary>
        /// Forwards hand proximity to the viewer root so it can show or hide bounds visuals;
        /// environment viewers are ignored.
        /// </summary>
        private void BoundsControlOverrideOnPointerEnter(bool handInProximity)
        {
            if (_isContentViewer && !IsEnvironmentViewer)
            {
                _viewerRoot.BoundsVisibilityUpdated(handInProximity);
            }
        }

        private void BoundsControlOverrideOnPointerExit()
        {
            if (_isContentViewer && !IsEnvironmentViewer)
            {
                // Pointer exit always reports no proximity.
                _viewerRoot.BoundsVisibilityUpdated(false);
            }
        }

        /// <summary>
        /// Gltf media keeps its handle colliders untouched. Otherwise colliders are centered,
        /// translation handles get the Move cursor, and rotation-handle colliders are reshaped for
        /// 2D or 3D.
        /// </summary>
        private void CorrectViewerHandles(bool is3DViewer)
        {
            if (_viewerRoot.MediaType == ContentType.Gltf)
            {
                return;
            }

            CenterViewerHandles();
            CorrectTranslateHandles();
            if (is3DViewer)
            {
                Correct3DHandleColliderSize();
            }
            else
            {
                Correct2DHandleColliderSize();
            }
        }

        /// <summary>
        /// Only rotation handles with box colliders sitting on the local Y axis (x and z exactly 0)
        /// are changed; their y and z sizes are swapped, e.g. (0.1,0.2,0.3) becomes (0.1,0.3,0.2).
        /// </summary>
        private void Correct2DHandleColliderSize()
        {
            foreach (var target in _boundsControlOverride.GetRotationHandles.Handles)
            {
                var particularCollider =
                    target.GetComponent<BoxCollider>(); // Account for uniqe rotation handles that have colliders
                if (particularCollider != null)
                {
                    var handleTransform = target.transform;
                    var position = handleTransform.localPosition;
                    if (position.x == 0f && position.z == 0f)
                    {
                        var size = particularCollider.size;
                        particularCollider.size = new Vector3(size.x, size.z, size.y);
                    }
                }
            }
        }

        /// <summary>
        /// A handle with local x exactly 0 swaps x and y size, e.g. (0.1,0.2,0.3) to (0.2,0.1,0.3).
        /// Otherwise one with z exactly 0 swaps y and z. Handles off both planes keep their
        /// collider.
        /// </summary>
        private void Correct3DHandleColliderSize()
        {
            foreach (var target in _boundsControlOverride.GetRotationHandles.Handles)
            {
                var particularCollider =
                    target.GetComponent<BoxCollider>(); // Account for uniqe rotation handles that have colliders
                if (particularCollider != null)
                {
                    var handleTransform = target.transform;
                    var position = handleTransform.localPosition;
                    if (position.x == 0f)
                    {
                        var size = particularCollider.size;
                        particularCollider.size = new Vector3(size.y, size.x, size.z);
                    }
                    else if (position.z == 0f)
                    {
                        var size = particularCollider.size;
                        particularCollider.size = new Vector3(size.x, size.z, size.y);
                    }
                }
            }
        }

        /// <summary>
        /// Center all viewer handles.
        /// </summary>
        private void CenterViewerHandles()
        {
            // Zeroes the collider center on every handle in all three groups that has a box
            // collider.
            foreach (var target in _boundsControlOverride.GetScaleHandles.Handles)
            {
                var boxCollider = target.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    boxCollider.center = Vector3.zero;
                }
            }

            foreach (var target in _boundsControlOverride.GetRotationHandles.Handles)
            {
                var boxCollider = target.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    boxCollider.center = Vector3.zero;
                }
            }

            foreach (var target in _boundsControlOverride.GetTranslationHandles.Handles)
            {
                var boxCollider = target.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    boxCollider.center = Vector3.zero;
                }
            }
        }

        private void CorrectTranslateHandles()
        {
            // The 2D and 3D axis assignment branches on CurrentCursorAction, so this must run
            // before AssignAxisEnumToHandles to give translation handles the Move action.
            foreach (var target in _boundsControlOverride.GetTranslationHandles.Handles)
            {
                var cursorInfo = target.GetComponent<Microsoft.MixedReality.Toolkit.Input.CursorContextInfo>();
                if (cursorInfo != null)
                {
                    cursorInfo.CurrentCursorAction = Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAction.Move;
                }
            }
        }

        /// <summary>
        /// Set the cursor context type of the handles.
        /// </summary>
        private void AssignAxisEnumToHandles()
        {
            // Scale handles are not passed, so their cursor axis is never set here.
            AssignAxisEnumToHandles(_boundsControlOverride.GetRotationHandles.Handles);
            AssignAxisEnumToHandles(_boundsControlOverride.GetTranslationHandles.Handles);
        }

        /// <summary>
        /// Assign cursor context type so the CursorModifier knows what axis is locked for cursor cusomization.
        /// </summary>
        /// <param name="handles"> Handles group. either Scale, rotation, or translation</param>
        private void AssignAxisEnumToHandles(IReadOnlyList<Transform> handles)
        {
            foreach (var target in handles)
            {
                var component = target as Component;
                var localPosition = component.transform.localPosition;
                var cursorInfo = component.GetComponent<Microsoft.MixedReality.Toolkit.Input.CursorContextInfo>();
                if (cursorInfo != null && _viewerRoot != null)
                {
                    if (_viewerRoot.MediaType == ContentType.Model3d ||
                        _viewerRoot.MediaType == ContentType.ModelExternal)
                    {
                        AssignAxisEnumTo3DViewer(localPosition, ref cursorInfo);
                    }
                    else
                    {
                        AssignAxisEnumTo2DViewer(localPosition, ref cursorInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Asssign respected cursor context type to a 3D model. 
        /// </summary>
        /// <param name="localPosition"> cursor position. used to determine what axis to lock.</param>
        /// <param name="cursorInfo"> The cursor outputting the current cursor action.</param>
        private void AssignAxisEnumTo3DViewer(Vector3 localPosition, ref Microsoft.MixedReality.Toolkit.Input.CursorContextInfo cursorInfo)
        {
            switch (cursorInfo.CurrentCursorAction)
            {
                case Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAction.Move:
                    if (localPosition.x != 0f)
                    {
                        SetRotationHandleAxisEnum(ref cursorInfo, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis.AxisX);
                    }
                    else if (localPosition.z != 0f)
                    {
                        SetRotationHandleAxisEnum(ref cursorInfo, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis.AxisZ);
                    }
                    else
                    {
                        SetRotationHandleAxisEnum(ref cursorInfo, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis.AxisY);
                    }
                    break;

                case Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAction.Scale:
                    if (localPosition.x == 0f)
                    {
                        SetRotationHandleAxisEnum(ref cursorInfo, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis.AxisX);
                    }
                    else if (localPosition.z == 0f)
                    {
                        SetRotationHandleAxisEnum(ref cursorInfo, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis.AxisZ);
                    }
                    else
                    {
                        SetRotationHandleAxisEnum(ref cursorInfo, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis.AxisY);
                    }
                    break;
            }
        }

        /// <summary>
        /// Asssign respected cursor context type to a 2D model. 
        /// </summary>
        /// <param name="localPosition"> cursor position. used to determine what axis to lock.</param>
        /// <param name="cursorInfo"> The cursor outputting the current cursor action.</param>
        private void AssignAxisEnumTo2DViewer(Vector3 localPosition, ref Microsoft.MixedReality.Toolkit.Input.CursorContextInfo cursorInfo)
        {
            switch (cursorInfo.CurrentCursorAction)
            {
                case Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAction.Move:
                    if (localPosition.x != 0f && localPosition.z == 0f)
                    {
                        SetRotationHandleAxisEnum(ref cursorInfo, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis.AxisX);
                    }
                    break;

                case Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAction.Scale:
                    if (localPosition.x == 0f && localPosition.z == 0f)
                    {
                        SetRotationHandleAxisEnum(ref cursorInfo, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis.AxisX);
                    }
                    else if (localPosition.y == 0f && localPosition.z == 0f)
                    {
                        SetRotationHandleAxisEnum(ref cursorInfo, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis.AxisY);
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the chosen axis onto the handle's cursor context, which the cursor customisation
        /// reads.
        /// </summary>
        private void SetRotationHandleAxisEnum(ref Microsoft.MixedReality.Toolkit.Input.CursorContextInfo cursor, Microsoft.MixedReality.Toolkit.Input.CursorContextInfo.CursorAxis axis)
        {
            cursor.CurrentCursorAxis = axis;
        }
    }
}
