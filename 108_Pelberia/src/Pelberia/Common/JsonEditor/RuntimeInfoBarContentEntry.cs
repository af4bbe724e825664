/*
 * Shows one scene object as a row of the runtime info bar: its name, a foldout toggle, a
 * content-type badge, and icons for animation, video, collider and renderer state. Init binds the
 * row to the object and draws it once. After that, LateUpdate polls the object's
 * active-in-hierarchy flag and its renderer's enabled flag, and redraws only when one of them
 * changes. Hovering the row highlights the object in the procedure editor, and a static field
 * shared by every row keeps at most one row holding that highlight. Foldout changes are reported
 * to the owner as the tracked object paired with the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.Procedures;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Utilities;
using FoldoutTransform = System.ValueTuple<UnityEngine.GameObject, bool>;
using CVI = Common.CVI;

namespace Pelberia.Common.JsonEditor
{
    public class RuntimeInfoBarContentEntry : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private RectTransform _rectTransform;
        [Header("Text")]
        [SerializeField] private CVI.StylableText _stylableNameText;
        [SerializeField] private TMP_Text _nameText;
        [Header("Foldout")]
        [SerializeField] private Toggle _foldoutToggle;
        [SerializeField] private GameObject _foldoutOn;
        [SerializeField] private GameObject _foldoutOff;
        [Header("Content types")]
        [SerializeField] private GameObject _contentTypeModel;
        [SerializeField] private GameObject _contentTypeVideo;
        [SerializeField] private GameObject _contentTypeImage;
        [Header("Properties")]
        [SerializeField] private GameObject _animationIcon;
        [SerializeField] private GameObject _videoIcon;
        [SerializeField] private GameObject _colliderIcon;
        [SerializeField] private GameObject _rendererEnabledIcon;
        [SerializeField] private GameObject _rendererDisabledIcon;
        [Header("Misc")]
        [SerializeField] private GameObject _iconContainer;
        
        /// <summary>
        /// Receives (tracked object, isOn) when the user flips the foldout. It stays null until
        /// Init, so before then the null-conditional call in OnFoldoutToggled does nothing.
        /// </summary>
        private Action<FoldoutTransform> _onFoldoutToggled = null;
        private GameObject _trackedObject = null;
        private Renderer _trackedObjectRenderer = null;
        private ProcedureEditor _procedureEditor = null;
        /// <summary>
        /// Every stylable icon under the icon container, inactive ones included, so UpdateUiState
        /// also recolours icons that are currently switched off.
        /// </summary>
        private List<CVI.StylableImage> _allIcons = new List<CVI.StylableImage>();
        
        /// <summary>
        /// Last seen states, compared in each LateUpdate so the row is not redrawn when nothing
        /// changed. Both start true, and Init draws the row anyway, so a first mismatch only costs
        /// one extra redraw.
        /// </summary>
        private bool _wasObjectActive = true;
        private bool _wasRendererEnabled = true;

        /// <summary>
        /// The single row whose object is currently highlighted, shared by all rows; null when
        /// nothing is highlighted.
        /// </summary>
        private static RuntimeInfoBarContentEntry _highlightedEntry = null;
        
        public RectTransform RectTransform => _rectTransform;
        public GameObject TrackedObject => _trackedObject;
        public bool HasAnimation { get; private set; } = false;
        public bool HasVideo { get; private set; } = false;
        public bool HasCollider { get; private set; } = false;
        public bool HasRenderer => _trackedObjectRenderer != null;

        private void Awake()
        {
            _foldoutToggle.onValueChanged.AddListener(OnFoldoutToggled);
        }

        /// <summary>
        /// Polls the tracked object rather than listening for events, and redraws only when its
        /// active or renderer-enabled state has changed.
        /// </summary>
        private void LateUpdate()
        {
            UpdateObjectActiveState();
            UpdateRendererEnabledState();
        }

        /// <summary>
        /// Clears the editor's highlights if this row still holds them, so a destroyed row leaves
        /// no highlight behind.
        /// </summary>
        private void OnDestroy()
        {
            RemoveHighlightedEntry(this, _procedureEditor);
        }

        /// <summary>
        /// Must run before the row is used, because LateUpdate and UpdateUiState read the tracked
        /// object and hovering needs the editor. The foldout is set without notification so
        /// initialising does not call back to the owner; its on/off graphics are then synced by
        /// hand.
        /// </summary>
        public void Init(GameObject trackedObject, bool hasFoldout, bool isFoldedOut, Action<FoldoutTransform> onFoldoutToggled, ProcedureEditor procedureEditor)
        {
            _trackedObject = trackedObject;
            _onFoldoutToggled = onFoldoutToggled;
            _procedureEditor = procedureEditor;
            _nameText.text = trackedObject.name;
            // Leaves _trackedObjectRenderer null when the object has no Renderer, which makes
            // HasRenderer false and hides both renderer icons.
            _trackedObject.TryGetComponent(out _trackedObjectRenderer);
            _allIcons = _iconContainer.GetComponentsInChildren<CVI.StylableImage>(true).ToList();
            
            SetHasFoldout(hasFoldout);
            gameObject.SetActive(true);
            
            _foldoutToggle.SetIsOnWithoutNotify(isFoldedOut);
            UpdateToggleState();
            UpdateUiState();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            SetHighlightedEntry(this, _procedureEditor);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            RemoveHighlightedEntry(this, _procedureEditor);
        }

        /// <summary>
        /// Clears the current holder first, then takes over. Objects with a collider but no
        /// renderer are highlighted through the editor's collider highlighting; all others go
        /// through the live player's edit highlights.
        /// </summary>
        private static void SetHighlightedEntry(RuntimeInfoBarContentEntry entry, ProcedureEditor procedureEditor)
        {
            // Passing the holder itself meets the equality check in RemoveHighlightedEntry, so the
            // previous row's highlight is cleared even though it belongs to another row.
            RemoveHighlightedEntry(_highlightedEntry, procedureEditor);
            _highlightedEntry = entry;
            if (_highlightedEntry == null)
                return;

            if (_highlightedEntry.HasCollider && !_highlightedEntry.HasRenderer)
                procedureEditor.SetHighlightedColliders(new List<Collider> { _highlightedEntry.TrackedObject.GetComponent<Collider>() });
            else
                procedureEditor.CurrentLivePlayer.EditHighlights.AddHighlighterToGo(_highlightedEntry.TrackedObject);
        }

        /// <summary>
        /// For example, when the pointer moves from row A to row B, A's exit clears the highlight
        /// and B's enter then sets its own. If B's enter comes first, A's later exit finds B as the
        /// holder and leaves B's highlight in place.
        /// </summary>
        private static void RemoveHighlightedEntry(RuntimeInfoBarContentEntry entry, ProcedureEditor procedureEditor)
        {
            if (_highlightedEntry == null)
                return;
            
            // Only the current holder clears the editor's highlights and the static holder; any
            // other row leaves both to the holder.
            if (_highlightedEntry == entry)
            {
                procedureEditor.SetHighlightedColliders(null);
                procedureEditor.CurrentLivePlayer.EditHighlights.ClearAllHighlights();
                _highlightedEntry = null;
            }
        }
        
        public void SetHasFoldout(bool hasFoldout)
        {
            _foldoutToggle.gameObject.SetActive(hasFoldout);
        }
        
        /// <summary>
        /// Syncs the on/off graphics before telling the owner, then passes the tracked object and
        /// the toggle's new state.
        /// </summary>
        private void OnFoldoutToggled(bool value)
        {
            UpdateToggleState();
            _onFoldoutToggled?.Invoke((_trackedObject, _foldoutToggle.isOn));
        }

        private void UpdateToggleState()
        {
            _foldoutOn.SetActive(_foldoutToggle.isOn);
            _foldoutOff.SetActive(!_foldoutToggle.isOn);
        }

        private void UpdateObjectActiveState()
        {
            if (_trackedObject == null)
                return;

            // Only a change in activeInHierarchy triggers a redraw; deactivating a parent of the
            // object also counts as a change.
            if (_trackedObject.activeInHierarchy == _wasObjectActive)
                return;
            
            _wasObjectActive = _trackedObject.activeInHierarchy;
            UpdateUiState();
        }

        private void UpdateRendererEnabledState()
        {
            if (_trackedObject == null)
                return;
            
            // An object without a Renderer has no enabled state to watch.
            if (!HasRenderer)
                return;
            
            if (_trackedObjectRenderer.enabled == _wasRendererEnabled)
                return;
            
            _wasRendererEnabled = _trackedObjectRenderer.enabled;
            UpdateUiState();
        }
        
        /// <summary>
        /// Rebuilds every visual from the object's current components. Within this class it runs
        /// only from Init and the two change checks, so components added or removed later appear
        /// only after one of those runs.
        /// </summary>
        private void UpdateUiState()
        {
            bool isModel = false;
            bool isVideo = false;
            bool isImage = false;
            
            // Content type
            if (_trackedObject.TryGetComponent(out ContentBehaviour contentBehaviour))
            {
                isModel = contentBehaviour.Configuration.ContentType == ContentType.Model;
                isVideo = contentBehaviour.Configuration.ContentType == ContentType.Video;
                isImage = contentBehaviour.Configuration.ContentType == ContentType.Image;
            }
            
            _contentTypeModel.SetActive(isModel);
            _contentTypeVideo.SetActive(isVideo);
            _contentTypeImage.SetActive(isImage);
            
            HasAnimation = _trackedObject.TryGetComponent(out AnimationReference _);
            // Video is detected on the first child only, not on the object itself or on deeper
            // children.
            HasVideo = _trackedObject.transform.childCount > 0 && _trackedObject.transform.GetChild(0).TryGetComponent(out AbstractVideoController _);
            // Image content never shows a collider icon, even when it has a Collider.
            HasCollider = !isImage && _trackedObject.TryGetComponent(out Collider _);

            bool isActive = _trackedObject.activeInHierarchy;
            // For the renderer icons: the enabled icon shows when a renderer is present and
            // enabled, the disabled icon when it is present but off, and neither shows when there
            // is no renderer.
            bool isEnabled = HasRenderer && _trackedObjectRenderer.enabled;

            _animationIcon.gameObject.SetActive(HasAnimation);
            _videoIcon.gameObject.SetActive(HasVideo);
            _colliderIcon.gameObject.SetActive(HasCollider);
            _rendererEnabledIcon.gameObject.SetActive(HasRenderer & isEnabled);
            _rendererDisabledIcon.gameObject.SetActive(HasRenderer && !isEnabled);

            // Inactive objects draw the name and all icons in light grey; active ones draw them in
            // white.
            _stylableNameText.TextColor = isActive ? CVI.StylableComponent.CviColor.White : CVI.StylableComponent.CviColor.GreyLight;

            foreach (CVI.StylableImage icon in _allIcons)
            {
                icon.Color = isActive ? CVI.StylableComponent.CviColor.White : CVI.StylableComponent.CviColor.GreyLight;
            }
        }
    }
}
