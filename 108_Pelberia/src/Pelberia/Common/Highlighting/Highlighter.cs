/*
 * Draws outline-style highlights for a GameObject's meshes and manages the placement, line and
 * progress indicators that go with them. Callers pick a highlight slot (regular, coordinated,
 * socket, outline, hover, or custom slots keyed by setting). Each slot fills a HighlightState and
 * puts it in an ordered active list. Each time the main camera begins rendering through the
 * scriptable render pipeline, the per-frame init guard is reset and every active state is redrawn
 * with Graphics.DrawMesh, using tinted, optionally scaled and relocated copies of cached renderer
 * data. That cache is rebuilt by Initialize or SetupRenderData at most once per render cycle, and
 * its baked skinned meshes are destroyed whenever it is replaced or the component is disabled.
 * SetupSimple sets the display flags, while guidance blocking and object interaction show or hide
 * the indicators and line.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.Procedures;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Rendering;

namespace Pelberia.Common.Highlighting {
    public class Highlighter : MonoBehaviour {
        /// <summary>
        /// Cache built by FindRenderersAndMeshes. Each entry holds a renderer, the transform whose
        /// world matrix places its mesh, the mesh to draw (a baked copy owned here for skinned
        /// renderers) and the placement indicator found on or above it, or null. Entries with an
        /// indicator are skipped when drawing and, except for entry 0, when computing bounds.
        /// </summary>
        private List<(Renderer, Transform, Mesh, IHighlightPlacementIndicator)> _renderData = new List<(Renderer, Transform, Mesh, IHighlightPlacementIndicator)>();
        private bool _useBoundsCenterAsHighlightIndicator = true;
        /// <summary>
        /// Both IDs are written into each property block, so shaders using either property name
        /// pick up the animated color.
        /// </summary>
        private static readonly int ColorProperty = Shader.PropertyToID("_Color");
        private static readonly int BaseColorProperty = Shader.PropertyToID("_BaseColor");

        /// <summary>
        /// Drawn in list order on each render. Enable and AddCustomHighlightState remove a state
        /// before adding it, so a state appears at most once and a re-enabled state moves to the
        /// end.
        /// </summary>
        private readonly List<HighlightState> _activeHighlights = new List<HighlightState>();

        /// <summary>
        /// Fixed slots reused across calls: enabling a slot again reconfigures the same object
        /// rather than adding a second entry.
        /// </summary>
        private readonly HighlightState _regularHighlightState = new HighlightState();
        private readonly HighlightState _coordinatedState = new HighlightState();
        private readonly HighlightState _socketHighlightState = new HighlightState();
        private readonly HighlightState _outlineHighlightState = new HighlightState();
        private readonly HighlightState _hoverHighlightState = new HighlightState();
        /// <summary>
        /// Keyed by setting instance, so adding the same setting twice reuses and retargets one
        /// state.
        /// </summary>
        private Dictionary<HighlightSetting, HighlightState> _customStates = new Dictionary<HighlightSetting, HighlightState>();

        /// <summary>
        /// Set by Initialize and SetupRenderData and cleared in VeryLateUpdate. This means render
        /// data is rebuilt at most once between main-camera renders, however many Enable calls
        /// arrive.
        /// </summary>
        private bool _initializedThisFrame;

        // Runtime
        private IHighlightPlacementIndicator _highlightPlacementIndicator;
        private bool _hidePlacementIndicator;
        private HighlightLineRenderer _highlightLineRenderer;
        private HighlightProgressIndicator _highlightProgressIndicator;
        private bool _arrowIndicator;

        private bool _showThroughGeometry;
        private bool _showHighlight;
        private bool _showHighlightSocket;
        private bool _showHighlightPlacementIndicator;
        private bool _showHighlightLine;
        private bool _showProgressIndicator;
        private bool _showDirectionalArrows;

        private Vector3 _offset;
        private bool _blockDrawing;
        private Transform _meshRoot;
        private HighlightSettings _highlightSettings;
        private bool _respectProcedureGuidanceBlock;

        private bool _interacting;
        /// <summary>
        /// Root whose renderers are collected and whose space socket targets map from. Falls back
        /// to this component's own transform when no root was set.
        /// </summary>
        public Transform MeshRootOrTransform => _meshRoot ?? transform;

        /// <summary>
        /// Always passes a concrete offset, so unlike SetupSimple it resets the offset to zero when
        /// none is given. It also always overwrites the bounds-center flag.
        /// </summary>
        public void SetupSettings(HighlightOverrideSettings overrideSettings, Vector3? offset = null,
            bool useBoundsCenterAsHighlightIndicator = true) {
            var settings = overrideSettings;
            SetupSimple(settings, offset ?? Vector3.zero, useBoundsCenterAsHighlightIndicator);
        }

        /// <summary>
        /// The subscription is removed in OnDisable, so drawing only happens while the component is
        /// enabled.
        /// </summary>
        private void OnEnable() {
            RenderPipelineManager.beginCameraRendering += OnBeforeCameraRender;
        }

        private void OnBeforeCameraRender(ScriptableRenderContext context, Camera camera) {
            // Make sure it's the main camera, not some Rendertexture camera
            if (camera == Camera.main) {
                VeryLateUpdate();
            }
        }

        /// <summary>
        /// Null settings return before any field changes or event subscription. Each unset flag in
        /// the settings counts as false, while a null offset or bounds-center argument keeps the
        /// previous value.
        /// </summary>
        public void SetupSimple(HighlightOverrideSettings settings, Vector3? offset = null, bool? useBoundsCenterAsHighlightIndicator = null) {
            if (settings == null) {
                return;
            }

            if (offset.HasValue) {
                _offset = offset.Value;
            }

            if (useBoundsCenterAsHighlightIndicator.HasValue) {
                _useBoundsCenterAsHighlightIndicator = useBoundsCenterAsHighlightIndicator.Value;
            }

            _showHighlight = settings.ShowHighlight ?? false;
            _showHighlightSocket = settings.ShowHighlightSocket ?? false;
            _showHighlightPlacementIndicator = settings.ShowPlacementIndicator ?? false;
            _showHighlightLine = settings.ShowHighlightLine ?? false;
            _showProgressIndicator = settings.ShowProgressIndicator ?? false;
            _showDirectionalArrows = settings.ShowDirectionalArrows ?? false;
            _showThroughGeometry = settings.ShowThroughGeometry ?? false;

            // Removing first keeps repeated SetupSimple calls from stacking duplicate handlers on
            // the static event; OnDestroy removes it.
            ProcedureSettings.GuidanceUpdated -= OnGuidanceUpdated;
            ProcedureSettings.GuidanceUpdated += OnGuidanceUpdated;
            // Applies the current guidance state right away; the handler re-reads the blocked
            // state through ObjectInteractionUpdated.
            OnGuidanceUpdated(!ProcedurePlayer.IsGuidanceBlocked());
        }

        public void SetMeshRoot(Transform meshRoot) {
            _meshRoot = meshRoot;
        }

        /// <summary>
        /// Initialize runs before the state is filled, so the render data and placement indicator
        /// exist. Time is reset so the color and scale animation restarts.
        /// </summary>
        public void EnableRegular(HighlightSettings highlightSettings) {
            Initialize(highlightSettings);
            _regularHighlightState.HighlightSetting = highlightSettings.Regular;
            _regularHighlightState.Time = 0;
            Enable(_regularHighlightState);
        }

        public void DisableRegular() {
            Disable(_regularHighlightState);
        }

        /// <summary>
        /// Marking the state ready to complete lets DrawHighlight show it whenever socket display
        /// is on, even with no target. Unlike the other slots, its animation time is not reset
        /// here.
        /// </summary>
        public void EnableCoordinated(HighlightSettings highlightSettings, Transform targetLocation = null) {
            Debug.Log($"EnableCoordinated ");
            Initialize(highlightSettings);
            _coordinatedState.HighlightSetting = highlightSettings.CoordinateReady;
            _coordinatedState.ReadyToComplete = true;
			_coordinatedState.TargetLocation = targetLocation;
            Enable(_coordinatedState);
        }

        public void DisableCoordinated() {
			Debug.Log($"Disable coordinated");
			Disable(_coordinatedState);
        }

        /// <summary>
        /// Configures the socket slot without activating it; EnableSocket() or
        /// ObjectInteractionUpdated(true) adds it to the active list later.
        /// </summary>
        public void SetupSocket(HighlightSettings highlightSettings, Transform targetLocation) {
            Initialize(highlightSettings);

            _socketHighlightState.HighlightSetting = highlightSettings.Socket;
            _socketHighlightState.Time = 0;
            _socketHighlightState.TargetLocation = targetLocation;
        }

        public void EnableSocket() {
            Enable(_socketHighlightState);
        }

        public void EnableSocket(HighlightSettings highlightSettings, Transform targetLocation) {
            SetupSocket(highlightSettings, targetLocation);
            Enable(_socketHighlightState);
        }

        public void DisableSocket() {
            Disable(_socketHighlightState);
        }

        public void EnableOutline(HighlightSettings highlightSettings, Transform target = null) {
            Initialize(highlightSettings);
            _outlineHighlightState.HighlightSetting = highlightSettings.Outline;
            _outlineHighlightState.Time = 0;
            _outlineHighlightState.TargetLocation = target;
            Enable(_outlineHighlightState);
        }

        public void DisableOutline() {
            Disable(_outlineHighlightState);
        }

        public void EnableHover(HighlightSettings highlightSettings) {
            Initialize(highlightSettings);
            _hoverHighlightState.HighlightSetting = highlightSettings.Hover;
            _hoverHighlightState.Time = 0;
            Enable(_hoverHighlightState);
        }

        public void DisableHover() {
            Disable(_hoverHighlightState);
        }

        /// <summary>
        /// The guidance-block flag is shared by the whole component, so the last Enable call
        /// decides whether guidance blocking stops all drawing.
        /// </summary>
        public void Enable(HighlightState highlightState, bool respectProcedureGuidanceBlock = true) {
            _respectProcedureGuidanceBlock = respectProcedureGuidanceBlock;
            UpdatePlacementIndicatorDisplay(_interacting);
            _activeHighlights.Remove(highlightState);
            _activeHighlights.Add(highlightState);
        }

        public void Disable(HighlightState highlightState) {
            _activeHighlights.Remove(highlightState);

            // Hide the placement indicator with the socket highlight
            if (_activeHighlights.Count == 1 && _activeHighlights[0] == _socketHighlightState && _highlightPlacementIndicator != null) {
                _highlightPlacementIndicator.Hide();
			}
        }

        /// <summary>
        /// Creates a state the first time a setting is seen, then retargets it to the given object
        /// and moves it to the end of the active list. Because it has a target, DrawHighlight draws
        /// it at that object's transform only while socket display is on.
        /// </summary>
        public HighlightState AddCustomHighlightState(HighlightSetting setting, GameObject go) {
            if (!_customStates.TryGetValue(setting, out var state)) {
                state = new HighlightState();
                state.HighlightSetting = setting;
                _customStates[setting] = state;
            }

            state.TargetLocation = go.transform;
            _activeHighlights.Remove(state);
            _activeHighlights.Add(state);
            return state;
        }

        public void RemoveCustomHighlightState(HighlightSetting setting) {
            if (_customStates.TryGetValue(setting, out var state)) {
                RemoveCustomHighlightState(state);
            }
        }

        /// <summary>
        /// Drops the state from both the dictionary and the active list. A later
        /// AddCustomHighlightState with the same setting creates a fresh state.
        /// </summary>
        public void RemoveCustomHighlightState(HighlightState state) {
            _customStates.Remove(state.HighlightSetting);
            _activeHighlights.Remove(state);
        }

        /// <summary>
        /// Re-applies the stored interaction state, which re-reads the guidance block from
        /// ProcedurePlayer.
        /// </summary>
        public void OnGuidanceUpdated(bool on) {
            ObjectInteractionUpdated(_interacting);
        }

        /// <summary>
        /// Central refresh for interaction and guidance. The line renderer is enabled only while
        /// interacting and guidance is not blocked. The placement indicator is re-evaluated, with
        /// interacting hiding it. The socket highlight is switched on or off to match, and
        /// disabling it may also hide the indicator through Disable.
        /// </summary>
        public void ObjectInteractionUpdated(bool interacting) {
            _interacting = interacting;
            var guidanceBlocked = ProcedurePlayer.IsGuidanceBlocked();

            if (_highlightLineRenderer != null) {
                _highlightLineRenderer.enabled = interacting && !guidanceBlocked;
			}

			if (_highlightPlacementIndicator != null) {
                UpdatePlacementIndicatorDisplay(interacting);
            }

            if (interacting) {
                Enable(_socketHighlightState);
            } else {
                Disable(_socketHighlightState);
            }
        }

        /// <summary>
        /// The parameter carries the interaction state: true always hides the indicator. It is also
        /// hidden when neither arrows (which need both the arrow request and the arrows setting)
        /// nor the circle are wanted. Example: arrow requested, arrows on, circle off, not
        /// interacting gives hide = false, so Show runs unless guidance is blocked.
        /// </summary>
        private void UpdatePlacementIndicatorDisplay(bool hide) {
            hide = hide || ((!_arrowIndicator || !_showDirectionalArrows) && !_showHighlightPlacementIndicator);
            _hidePlacementIndicator = hide;

            if (_highlightPlacementIndicator == null) return;

            _highlightPlacementIndicator.ShowCircleIndicator = _showHighlightPlacementIndicator;
            _highlightPlacementIndicator.ShowArrows = _showDirectionalArrows && _arrowIndicator;

            if (!hide && !ProcedurePlayer.IsGuidanceBlocked()) {
                _highlightPlacementIndicator.Show();
            } else {
                _highlightPlacementIndicator.Hide();
            }
        }

        /// <summary>
        /// Replaces any earlier line renderer with a fresh instance parented to fromTransform, but
        /// only when lines are enabled and guidance is not blocked. The trailing
        /// ObjectInteractionUpdated then sets its enabled state and syncs the socket highlight.
        /// </summary>
        public void SetupLineRenderer(HighlightSettings highlightSettings, Transform fromTransform,
            Transform toTransform, bool interacting) {
            if (_showHighlightLine && !ProcedurePlayer.IsGuidanceBlocked()) {
                if (_highlightLineRenderer != null) Destroy(_highlightLineRenderer.gameObject);
                _highlightLineRenderer = Instantiate(highlightSettings.HighlightLineRendererPrefab, fromTransform);
                _highlightLineRenderer.SetColor(highlightSettings.SelectColor);
                _highlightLineRenderer.Setup(fromTransform, toTransform, _offset, interacting);
            }

            ObjectInteractionUpdated(interacting);
        }

        public HighlightLineRenderer GetLineRenderer() {
            return _highlightLineRenderer;
        }

        public void UpdateLineRendererToTransform(Transform toTransform) {
            if (_highlightLineRenderer != null) {
                _highlightLineRenderer.UpdateToTransform(toTransform);
            }
        }

        /// <summary>
        /// Returns null and hides any existing indicator when nothing would be shown or guidance
        /// blocks it. Otherwise it creates the indicator once, as a child of this object placed
        /// from the renderer bounds, and returns it. The arrow flag is stored first, so later
        /// display updates use it even on the null path.
        /// </summary>
        public IHighlightPlacementIndicator SetupHighlightPlacementIndicator(HighlightSettings highlightSettings, bool arrow) {
            _arrowIndicator = arrow;
            if (((!arrow || !_showDirectionalArrows) && !_showHighlightPlacementIndicator) || (_respectProcedureGuidanceBlock && ProcedurePlayer.IsGuidanceBlocked())) {
                if (_highlightPlacementIndicator != null) _highlightPlacementIndicator.Hide();
                return null;
            }

            _highlightSettings = highlightSettings;
            if (_highlightPlacementIndicator == null) {
                _highlightPlacementIndicator = Instantiate(highlightSettings.InteractivePlacementIndicatorPrefab, transform);
                _highlightPlacementIndicator.Setup(_offset, _useBoundsCenterAsHighlightIndicator, _highlightSettings);
                _highlightPlacementIndicator.SetPosition(GetRendererBounds(), transform);
            }

            // Runs the interaction refresh so a newly created indicator is immediately shown or
            // hidden.
            OnGuidanceUpdated(!ProcedurePlayer.IsGuidanceBlocked());
            return _highlightPlacementIndicator;
        }

        /// <summary>
        /// Only the InteractivePlacementIndicator implementation receives the ready state; other
        /// indicator types are left unchanged.
        /// </summary>
        public void SetCompletion(bool ready) {
            if (_highlightPlacementIndicator is InteractivePlacementIndicator bar) {
                bar.SetCompletion(ready);
            }

            if (_highlightProgressIndicator != null) {
                _highlightProgressIndicator.SetCompletion(ready);
            }
        }

        /// <summary>
        /// Does nothing while guidance is blocked or progress display is off. The first call
        /// instantiates an unparented indicator; later calls only update the offsets, icon and
        /// colors of the existing one.
        /// </summary>
        public void SetupHighlightProgressIndicator(HighlightSettings highlightSettings,
            Vector3 progressIndicatorOffset, float heightOffset,
            ProgressIndicatorIcon icon = ProgressIndicatorIcon.Eye, Transform socketTransform = null) {
            if (ProcedurePlayer.IsGuidanceBlocked() || !_showProgressIndicator) {
                return;
            }

            var mainColor = highlightSettings.SelectColor;
            var readyColor = highlightSettings.CoordinateReadyColor;
            if (_highlightProgressIndicator == null) {
                _highlightProgressIndicator = Instantiate(highlightSettings.HighlightProgressIndicatorPrefab);
                _highlightProgressIndicator.Setup(socketTransform, icon, progressIndicatorOffset, _offset, heightOffset, transform, mainColor, readyColor);
            } else {
                _highlightProgressIndicator.SetOffsets(socketTransform, progressIndicatorOffset, _offset, heightOffset, transform);
                _highlightProgressIndicator.SetIcon(icon);
                _highlightProgressIndicator.SetMainColors(mainColor, readyColor);
            }
        }

        public HighlightProgressIndicator GetHighlightProgressIndicator() {
            return _highlightProgressIndicator;
        }

        /// <summary>
        /// Guarded so that several Enable calls in one render cycle build the render data only
        /// once. The placement indicator is set up first, with the stored arrow flag. Then the old
        /// cache's baked meshes are destroyed and renderers under MeshRootOrTransform, children
        /// included, are collected again.
        /// </summary>
        public void Initialize(HighlightSettings highlightSettings) {
            if (_initializedThisFrame) return;

            SetupHighlightPlacementIndicator(highlightSettings, _arrowIndicator);
            _initializedThisFrame = true;
            ClearOldRenderData(_renderData);
            _renderData = FindRenderersAndMeshes(MeshRootOrTransform);
        }

        /// <summary>
        /// Alternative to Initialize that skips the placement indicator and forces see-through and
        /// socket drawing on. With the default includeChildren false, only a renderer on the root
        /// itself is collected.
        /// </summary>
        public void SetupRenderData(bool includeChildren = false) {
            if (_initializedThisFrame) return;

            _initializedThisFrame = true;
            _showThroughGeometry = true;
            _showHighlightSocket = true;
            ClearOldRenderData(_renderData);
            _renderData = FindRenderersAndMeshes(MeshRootOrTransform, includeChildren);
        }

        /// <summary>
        /// Acts only when the active state actually changes, and then restarts the progress
        /// animation from zero.
        /// </summary>
        public void UpdateProgressIndicatorDisplay(bool enabled, bool invertArrow = true) {
            if (_highlightProgressIndicator != null && enabled != _highlightProgressIndicator.gameObject.activeSelf) {
                _highlightProgressIndicator.gameObject.SetActive(enabled);
                _highlightProgressIndicator.AnimateIndicator(0f);
            }
        }

        public void UpdateProgressIndicator(float percentage) {
            if (_highlightProgressIndicator != null) {
                _highlightProgressIndicator.AnimateIndicator(percentage);
            }
        }

        /// <summary>
        /// Drawing is blocked or unblocked in every case. With hideIndicators false, a block leaves
        /// the indicator and line visible, while unblocking always reactivates them.
        /// </summary>
        public void UpdateBlockDrawing(bool block, bool hideIndicators = true) {
            _blockDrawing = block;

            if (!hideIndicators && block) {
                return;
            }

            UpdateIndicatorBlocking(block);
        }

        public void UpdateIndicatorBlocking(bool block) {
            // Casting to UnityEngine.Object makes the comparison use Unity's null check, so an
            // indicator whose object was destroyed counts as missing.
            if (_highlightPlacementIndicator as UnityEngine.Object != null) {
                _highlightPlacementIndicator.GameObject.SetActive(!block);
            }

            UpdateLineRendererBlocking(block);
        }

        public void UpdateLineRendererBlocking(bool block) {
            if (_highlightLineRenderer != null) {
                _highlightLineRenderer.gameObject.SetActive(!block);
            }
        }


        /// <summary>
        /// Runs once per main-camera render rather than in Update. It clears the init guard so the
        /// next Initialize rebuilds render data, then draws.
        /// </summary>
        private void VeryLateUpdate() {
            if (isActiveAndEnabled) {
                _initializedThisFrame = false;
                DrawHighlights();
            }
        }

        /// <summary>
        /// Nothing is drawn while drawing is blocked, or while guidance is blocked if the last
        /// Enable asked to respect it. Skipped renders do not advance any state's Time.
        /// </summary>
        public void DrawHighlights() {
            if (_respectProcedureGuidanceBlock && ProcedurePlayer.IsGuidanceBlocked()) {
                return;
            }
            if (_blockDrawing) {
                return;
            }

            foreach (var highlightState in _activeHighlights) {
                DrawHighlight(highlightState);
            }
        }

        /// <summary>
        /// Draws one state. It advances the state's clock, derives color and scale, and repositions
        /// the indicators from the bounds. Then it decides from the display flags whether to submit
        /// mesh draws.
        /// </summary>
        private void DrawHighlight(HighlightState highlightState) {
            var hs = highlightState.HighlightSetting;
            if (hs == null) return;

            // Time is per state, so each highlight animates from its own reset point.
            highlightState.Time += Time.deltaTime;


            var color = hs.GetColor(highlightState.Time);
            var scale = hs.GetScale(highlightState.Time);

            // The no-depth-test material is chosen when highlights should show through other
            // geometry. A missing material logs an error and skips only this state.
            var material = _showThroughGeometry ? hs.NoDepthTestMaterial : hs.DepthTestMaterial;
            if (material == null) {
                Debug.LogError("[Highlighter] Missing material on highlight setting.", this);
                return;
            }

            // this is just a sanity check, if included in create, this never happens
            if (_renderData == null) {
                _renderData = FindRenderersAndMeshes(MeshRootOrTransform);
            }

            // True when there are no renderers, or the single renderer belongs to a placement
            // indicator. In that case the bounds collapse to a zero-size box at this transform's
            // position.
            var allowArrowRender = _renderData.Count == 0 || (_renderData.Count == 1 && _renderData[0].Item4 != null);



            var block = new MaterialPropertyBlock();
            block.SetColor(ColorProperty, color); //highdef rp
            block.SetColor(BaseColorProperty, color); //lwrp
            var bounds = new Bounds(transform.position, Vector3.zero);
            if (!allowArrowRender) {
                bounds = GetRendererBounds();
            }
            var scaleCenterOffset = bounds.center;


            // Scales about the bounds center c, mapping a point p to c + s*(p - c). Example: with
            // center (0,1,0) and scale 1.1 on every axis, point (0,2,0) becomes (0,1,0) +
            // 1.1*(0,1,0) = (0,2.1,0).
            var scalingMatrix = Matrix4x4.TRS(scaleCenterOffset, Quaternion.identity, scale) *
                                Matrix4x4.TRS(-scaleCenterOffset, Quaternion.identity, Vector3.one);


            // Indicators follow the bounds on every draw of every active state, before the
            // visibility check below, so they move even when no mesh is drawn.
            if (_highlightPlacementIndicator != null) {
                _highlightPlacementIndicator.SetPosition(bounds, MeshRootOrTransform);
            }

            if (_highlightProgressIndicator != null) {
                _highlightProgressIndicator.SetPosition(bounds);
            }

            var targetLocation = highlightState.TargetLocation;
            // Draws only if one of these holds: socket display is on and the state is ready,
            // highlight display is on and the state has no target, or socket display is on and the
            // state has a target. So untargeted regular and hover states draw under the highlight
            // flag, and targeted socket, outline and custom states draw under the socket flag.
            if ((!_showHighlightSocket || !highlightState.ReadyToComplete) && (!_showHighlight || targetLocation != null) &&
                (!_showHighlightSocket || targetLocation == null)) {
                return;
            }

            // Re-expresses the mesh from the mesh root's space in the target's space, so the
            // highlight appears as if the object sat at the target. With no target, or the root
            // itself as target, meshes stay where they are. Scaling applies in world space before
            // this relocation.
            var socketMatrix = targetLocation == null || MeshRootOrTransform == targetLocation
                ? Matrix4x4.identity
                : targetLocation.localToWorldMatrix * MeshRootOrTransform.worldToLocalMatrix;
            var finalMatrix = socketMatrix * scalingMatrix;

            foreach (var (renderer, meshTransform, mesh, placementIndicator) in _renderData) {
                // Meshes that belong to a placement indicator are not highlighted.
                if (placementIndicator != null) continue;

                var meshTransformMatrix = meshTransform.localToWorldMatrix;
                var connectedMatrix = finalMatrix * meshTransformMatrix;

                if (mesh == null) {
                    continue;
                }
                // Highlight
                if (renderer is SkinnedMeshRenderer skinnedMeshRenderer) {
                    skinnedMeshRenderer.BakeMesh(mesh, false);
                }
                // One draw per submesh on layer 0 with no camera restriction, all sharing the
                // property block that carries the color.
                for (var i = 0; i < mesh.subMeshCount; i++) {
                    Graphics.DrawMesh(mesh, connectedMatrix, material, 0, null, i, block);
                }
            }

        }

        /// <summary>
        /// Refills the cache when it is empty or was cleared. It starts from the first entry's
        /// bounds regardless of its indicator, then grows to include every later entry not owned by
        /// a placement indicator.
        /// </summary>
        private Bounds GetRendererBounds() {
            if (_renderData == null || _renderData.Count == 0) {
                _renderData = FindRenderersAndMeshes(MeshRootOrTransform);
            }
            var bounds = _renderData[0].Item1.bounds;
            for (int i = 1; i < _renderData.Count; i++) {
                if (_renderData[i].Item4 == null) {
                    bounds.Encapsulate(_renderData[i].Item1.bounds);
                }
            }

            return bounds;
        }

        /// <summary>
        /// Builds a fresh cache; by default children are searched and inactive renderers skipped.
        /// MeshRenderers without a MeshFilter are left out. Their shared mesh is used directly, so
        /// it may be null, in which case it is skipped when drawing.
        /// </summary>
        private static List<(Renderer, Transform, Mesh, IHighlightPlacementIndicator)> FindRenderersAndMeshes(Transform transform, bool includeChildRenderers = true,
            bool includeDisabledRenderers = false) {
            var foundRenderData = new List<(Renderer, Transform, Mesh, IHighlightPlacementIndicator)>();

            var foundRenderers = GetRenderers(transform, includeChildRenderers, includeDisabledRenderers);
            foreach (var renderer in foundRenderers) {
                switch (renderer) {
                    case MeshRenderer meshRenderer: {
                        var meshFilter = meshRenderer.GetComponent<MeshFilter>();
                        if (meshFilter != null) {
                            foundRenderData.Add((renderer, meshRenderer.transform, meshFilter.sharedMesh,
                                meshRenderer.gameObject.GetComponentInParent<IHighlightPlacementIndicator>()));
                        }

                        break;
                    }
                    case SkinnedMeshRenderer skinnedMeshRenderer: {
                        // SkinnedMeshRenderer baked meshes are not captured by the GC, leading to constant GC
                        // Keep a cache of meshes (one for every skin renderer)
                        // Even if the same skeleton is used multiple times, it is vital to give each mesh it's own copy,
                        // as they need different skinning per bone
                        var customMesh = new Mesh();

                        skinnedMeshRenderer.BakeMesh(customMesh, false);

                        foundRenderData.Add((renderer, skinnedMeshRenderer.transform, customMesh,
                            skinnedMeshRenderer.gameObject.GetComponentInParent<IHighlightPlacementIndicator>()));
                        break;
                    }
                }
            }


            return foundRenderData;
        }

        /// <summary>
        /// Only baked skinned meshes are destroyed. MeshRenderers' shared meshes are not owned here
        /// and are left alone.
        /// </summary>
        private static void ClearOldRenderData(List<(Renderer, Transform, Mesh, IHighlightPlacementIndicator)> renderData) {
            if (renderData == null) return;


            foreach (var (renderer, _, mesh, _) in renderData) {
                if (renderer is SkinnedMeshRenderer) {
                    Destroy(mesh);
                }
            }
        }

        /// <summary>
        /// Only MeshRenderer and SkinnedMeshRenderer pass the filter. Other renderer types, and the
        /// null from a root without a renderer, are dropped.
        /// </summary>
        private static Renderer[] GetRenderers(Transform target, bool includeChildRenderers = true,
            bool includeDisabledRenderers = false) {
            return (includeChildRenderers
                    ? target.GetComponentsInChildren<Renderer>(includeDisabledRenderers)
                    : new[] { target.GetComponent<Renderer>() })
                .Where(renderer => renderer is MeshRenderer || renderer is SkinnedMeshRenderer)
                .ToArray();
        }

        /// <summary>
        /// Clears every active state, fixed and custom, but the custom dictionary keeps its
        /// entries. The indicator is hidden only when asked and the circle indicator is enabled.
        /// </summary>
        public void DisableAll(bool hidePlacementIndicator = false) {
            _activeHighlights.Clear();

            if (_highlightPlacementIndicator != null && _showHighlightPlacementIndicator && hidePlacementIndicator) {
                _highlightPlacementIndicator.Hide();
            }
        }

        /// <summary>
        /// Destroys the baked meshes and nulls the cache; DrawHighlight and GetRendererBounds
        /// rebuild it on demand after re-enabling.
        /// </summary>
        private void OnDisable() {
            RenderPipelineManager.beginCameraRendering -= OnBeforeCameraRender;

            if (_renderData != null) {
                ClearOldRenderData(_renderData);
                _renderData = null;
            }
        }

        /// <summary>
        /// Removes the guidance subscription made in SetupSimple and destroys the spawned
        /// indicator, line and progress objects, including the unparented progress indicator.
        /// </summary>
        private void OnDestroy() {
            ProcedureSettings.GuidanceUpdated -= OnGuidanceUpdated;
            if (_highlightPlacementIndicator != null) {
                Destroy(_highlightPlacementIndicator.GameObject);
            }

            if (_highlightLineRenderer != null) {
                Destroy(_highlightLineRenderer.gameObject);
            }

            if (_highlightProgressIndicator != null) {
                Destroy(_highlightProgressIndicator.gameObject);
            }
        }
    }
}
