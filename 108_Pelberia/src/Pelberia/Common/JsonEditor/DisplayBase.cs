/*
 * Displays one node of the JSON editor's object tree as a Unity UI row and turns pointer input on
 * that row into editor actions. Setup runs a one-time Init, binds the row to a
 * TypeInstanceTracker, wires the child handle components the first time a tracker is set, and then
 * refreshes the visuals through QuickUpdate and RefreshToggleState. Selecting, hovering,
 * expanding, toggling null and deleting all go through the tracker, the window manager or the undo
 * stack, and most of them then request a structure layout on the JsonWindow. A drag moves the row
 * onto the canvas while a UI blocker lock is held, and EndDrag puts the row back and releases the
 * lock in a finally block. Subclasses override the virtual hooks to supply child lists, search
 * text, selection behaviour and new values.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Common.CVI;
using Pelberia;
using UnityEngine.EventSystems;
using BelvoTo.ContentSystem;
using System.Reflection;
using UnityEngine.Serialization;
using System.Text;
using TMPro;
using BelvoTo.Synergy.Shared;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Synergy.StateManager;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.UnityUtil;


namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// A pooled row component: Setup can be called again with a different tracker, so per-tracker
    /// state is refreshed on every Setup, while listeners and cached components are set up only
    /// once.
    /// </summary>
    public class DisplayBase : MonoBehaviour
    {
        [SerializeField] private float _displayElementMargin = 5f;
        /// <summary>
        /// When false, UpdateValidationState hides the error indicator for as long as the tracker
        /// is expanded.
        /// </summary>
        [SerializeField] private bool _showErrorWhileExpanded = true;
        /// <summary>
        /// These four flags are read only on the first SetTracker call, when the handlers are
        /// subscribed. Changing them later does not add or remove any subscription.
        /// </summary>
        [SerializeField] private bool _draggable = true;
        [SerializeField] private bool _hoverable = true;
        [SerializeField] private bool _selectable = true;
        [SerializeField] private bool _clickable = true;

        [SerializeField] protected TMP_Text _label;
        [SerializeField] protected Image _icon;
        [SerializeField] protected Toggle _nullToggle;
        /// <summary>
        /// FormerlySerializedAs lets scenes and prefabs saved under the old field name keep their
        /// toggle reference.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_foldToggle")] protected Toggle _expandToggle;
        [SerializeField] private GameObject _collapsedVersion;
        [SerializeField] private GameObject _expandedVersion;
        /// <summary>
        /// A click toggles expansion only when the pointer's screen position lies inside this rect
        /// (see ToggleExpandOnClick).
        /// </summary>
        [SerializeField] private RectTransform _expandCollapseClickArea;
        /// <summary>
        /// This group is shown only while at least one of its direct children is active (see
        /// UpdateFixedWidthElementsVisibility).
        /// </summary>
        [SerializeField] private GameObject _trailingFixedWidthElementsParent;
        [SerializeField] protected Button _deleteButton;
        [SerializeField] private GameObject _selectedBackground;
        [SerializeField] private GameObject _highlightedBackground;
        [SerializeField] private GameObject _changeSignalBackground;
        [SerializeField] protected StylablePanel _collapsedBackgroundPanel;
        [SerializeField] protected bool _skipNestedLevelIncrement;
        /// <summary>
        /// Added to the nesting level before its parity picks the background. For example, with an
        /// offset of 1, level 2 becomes 3 and gets the dark colour.
        /// </summary>
        [SerializeField] protected int _nestedLevelOffset;
        [SerializeField] protected SynergyTooltipTrigger _errorIndicator;
        
        [Header("Index")]
        [SerializeField] private bool _indexPrefix;
        [SerializeField, Tooltip("If enabled, numbering continues across groups instead of restarting per group (Example: Step groups).")] private bool _flattenedIndex;
        [SerializeField] private TMP_Text _prefixTextField;
        
        [Header("Expand settings")]
        [SerializeField] public bool AlwaysExpanded;
        /// <summary>
        /// With no children, RefreshToggleState marks the tracker Expanded and hides the toggle, so
        /// an empty node shows no expand control.
        /// </summary>
        [SerializeField] public bool HideExpandIfEmpty;
        [SerializeField] public bool BlockDefaultExpand;
        [SerializeField] public bool ExpandSingleChildByDefault;

        /// <summary>
        /// When set, UpdateSearchMatchState turns off the search hit indicator on each update.
        /// </summary>
        [SerializeField] public bool SearchFiltered;
        [SerializeField] private GameObject _searchHitIndicator;

        [Header("Drag settings")]
        [Tooltip("Should this object be draggable, even if it is not in a list?")]
        [SerializeField] private bool _specialDragSource;

        [Header("Limits on this object")]
        [SerializeField] private string _limitedToType;
        /// <summary>
        /// Dotted patterns matched against the end of the parent path, where "*" matches any single
        /// element (see CheckPrefixes).
        /// </summary>
        [SerializeField] private List<string> _fieldPrefixes;
        
        [Header("Limits on children")]
        [SerializeField] private List<string> _limitedNames;
        /// <summary>
        /// A blacklist for child names that takes precedence over _limitedNames in ExcludeByName.
        /// </summary>
        [SerializeField] private List<string> _excludedNames;
        [SerializeField, Tooltip("Field is hidden, unless it is in one of these parent lists")] private List<string> _showOnlyInParents = new ();
        /// <summary>
        /// When set, SpecialHide hides a child unless it is the manager's handler selection or is
        /// selected itself.
        /// </summary>
        [SerializeField] protected bool _requireHandlerSelection;

        [SerializeField] public bool AllowUndisplayedChildren;

        /// <summary>
        /// These start as empty arrays so that the loops over them do nothing until DoInit fills
        /// them.
        /// </summary>
        private ChildDragRecipient[] _dragTargets =new ChildDragRecipient[0];
        private DisplaySelectHandle[] _selectHandles = new DisplaySelectHandle[0];
        private DisplayClickHandle[] _clickHandles = new DisplayClickHandle[0];
        private DisplayDragHandle[] _dragHandles = new DisplayDragHandle[0];
        private DisplayHoverHandle[] _hoverHandles = new DisplayHoverHandle[0];

        private DoubleClickHandler _doubleClickHandler;
        private StylableImage _selectedBackgroundStylableImage;
        private Image _errorIndicatorImage;

        protected Stylesheet _stylesheet;

        protected object _value;
        protected TypeInstanceTracker _tracker;
        protected DisplayBase _parent;

        private string _baseName;
        protected bool _nullable;
        
        /// <summary>
        /// The two background colours alternate with the parity of the nesting level in
        /// GetNestedColor.
        /// </summary>
        private const StylableComponent.CviColor _expandedBackgroundColorBright = StylableComponent.CviColor.DefaultBackgroundBright;
        private const StylableComponent.CviColor _expandedBackgroundColorDark = StylableComponent.CviColor.ShallowBackgroundDark;

        public long Counter = -1;

        /// <summary>
        /// These fields are static, so all rows share one double-click history. The initial time of
        /// -10 keeps the very first select from ever counting as a double click.
        /// </summary>
        private static double _lastSelectTime = -10;
        private static DisplayBase _lastSelected = null;
        private const double DOUBLE_CLICK_INTERVAL = 0.5;

        private Image _highlightImage;
        private Tween _highlightTween;

        private Image _changeSignalImage;
        private Tween _changeSignalTween;
        /// <summary>
        /// Set by the first SetTracker call so that reusing the row through Setup does not
        /// subscribe the same handlers twice.
        /// </summary>
        private bool _callbacksSetup;
        
        /* Drag fields */
        private class DragInfo
        {
            public Canvas TheCanvas;
            public RectTransform CanvasRect;
            public Transform OriginalParent;
            public Vector3 OriginalLocalPos;
            public Vector3 StartOffset = Vector2.zero;
            public Vector2 StartSize;
            public CanvasGroup FadeGroup;
        }

        private CanvasGroup _dragMarker;
        private DragInfo _dragInfo;
        /// <summary>
        /// Token returned by the UI blocker. It is non-null only while this row holds the drag
        /// lock, and ReleaseUIBlocker hands it back.
        /// </summary>
        private string _dragLock;
        /*************/
        
        [SerializeField] private SynergyTooltipTrigger _tooltipTrigger;

        /// <summary>
        /// Tells the layout where an extra tracker returned by GetAdditionalTrackers should be
        /// placed.
        /// </summary>
        public enum AdditionalTrackerPosition
        {
            Top,
            Bottom,
            AdvancedToggle
        }
        
        public float DisplayElementMargin => _displayElementMargin;
        public TypeInstanceTracker Tracker => _tracker;
        public bool SkipNestedLevelIncrement => _skipNestedLevelIncrement;

        protected JsonWindow _procedureWindow;
        protected JsonWindowFrame _windowFrame;
        protected ProcedureViewer _viewer;
        protected ProcedurePlayer _player;
        
        private TMP_InputField[] _inputFields = new TMP_InputField[0];
        private bool _initDone;

        /// <summary>
        /// Assigned only by EnsureRect. OnBeginDrag, GetTopPos and ContainsWorldSpacePoint read it
        /// directly, so they assume EnsureRect has already run, for example through SetPosition.
        /// </summary>
        protected RectTransform _rect;
        /// <summary>
        /// Both heights are cached on their first read and never reset here. Later size changes
        /// therefore do not change InitialHeight or CollapsedHeight.
        /// </summary>
        private float? _initialHeight;
        private float? _collapsedHeight;
        
        /// <summary>
        /// Simple rows show no delete button for their own value, and OnDeleteClicked records
        /// nothing for them outside a list.
        /// </summary>
        public virtual bool IsSimple => true;
        public virtual bool IsList => false;
        protected virtual TMP_Text SearchHighlightLabel => _label;
        

        /// <summary>
        /// Setup calls this every time, but the flag lets DoInit run only once for each component
        /// instance.
        /// </summary>
        private void Init()
        {
            if (_initDone) return;
            _initDone = true;

            DoInit();
        }

        /// <summary>
        /// Looks up the current procedure viewer and player, then caches the handle components of
        /// the whole child hierarchy, including inactive ones. Components added under the row after
        /// this call are not picked up.
        /// </summary>
        protected virtual void DoInit()
        {
            _viewer = SynergyStateManager.GetSingleton<ProcedureManagerState>().CurrentProcedureViewer;
            _player = _viewer.GetProcedurePlayer();
            
            _dragTargets = GetComponentsInChildren<ChildDragRecipient>(true);
            _selectHandles = GetComponentsInChildren<DisplaySelectHandle>(true);
            _clickHandles = GetComponentsInChildren<DisplayClickHandle>(true);
            _dragHandles = GetComponentsInChildren<DisplayDragHandle>(true);
            _hoverHandles = GetComponentsInChildren<DisplayHoverHandle>(true);
            _doubleClickHandler = GetComponentInChildren<DoubleClickHandler>(true);
            _inputFields = GetComponentsInChildren<TMP_InputField>(true);
            if (_selectedBackground != null)
            {
                _selectedBackgroundStylableImage = _selectedBackground.GetComponentInChildren<StylableImage>();
            }
            _errorIndicatorImage = _errorIndicator?.GetComponent<Image>();
            _stylesheet = StylesheetManager.GetStylesheet();
        
            foreach (var inputField in _inputFields)
            {
                // Each iteration gets its own foreach variable, so every listener passes its own
                // input field to OnInputFieldSelected.
                inputField.onSelect.AddListener(_ => OnInputFieldSelected(inputField));

                // Every input field gets an InputLimiter, which is added only when one is not
                // already present.
                if (inputField.GetComponent<InputLimiter>() == null)
                {
                    inputField.gameObject.AddComponent<InputLimiter>();
                }
            }
        }

        /// <summary>
        /// Focusing an input field first ends any running search and then selects the row, passing
        /// the field along. Exceptions are logged so that they do not escape the onSelect callback.
        /// </summary>
        private void OnInputFieldSelected(TMP_InputField inputField)
        {
            _tracker?.Window.Manager.EndSearch();
            try
            {
                DoSelect(false, inputField);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected bool IsSelected()
        {
            // Compares references: the row counts as selected only when the manager's current item
            // is this exact tracker.
            return _procedureWindow.Manager.CurrentlySelectedItem == _tracker;
        }
        

        /// <summary>
        /// The type is supported only when both the field prefix check and the type limit check
        /// pass.
        /// </summary>
        public virtual bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            return CheckPrefixes(parentPrefix) && CheckLimitedType(type);
        }

        private bool CheckLimitedType(Type type)
        {
            // Type.GetType returns null for a name it cannot resolve. In that case, and when the
            // resolved type is not assignable, the type is rejected.
            if (!string.IsNullOrEmpty(_limitedToType) && type.Name != _limitedToType && type.FullName != _limitedToType)
            {
                var limit = Type.GetType(_limitedToType);
                
                if (limit != null && limit.IsAssignableFrom(type))
                {
                    return true;
                }
                
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Compares each pattern from its last element backwards against the end of parentPrefix.
        /// For example, "Steps.*" against [Root, Steps, Items] compares "*" with Items and then
        /// Steps with Steps, which is a match. Against [Steps], the pattern is longer than the path
        /// and is skipped. An empty pattern list accepts anything, while a null path is rejected
        /// when patterns exist.
        /// </summary>
        private bool CheckPrefixes(List<string> parentPrefix)
        {
            if (_fieldPrefixes == null || _fieldPrefixes.Count == 0) return true;
            if (parentPrefix == null) return false;

            int parentCount = parentPrefix.Count;
            foreach (string prefix in _fieldPrefixes)
            {
                string[] elements = prefix.Split('.');
                int elementCount = elements.Length;
                if (elementCount > parentCount)
                {
                    continue;
                }

                bool match = true;
                for (int i = 0; i < elementCount; i++)
                {
                    string element = elements[elementCount - 1 - i];
                    if (element != "*" && element != parentPrefix[parentCount - 1 - i])
                    {
                        match = false;
                        break;
                    }
                }
                
                if (match) return true;
            }

            return false;
        }


        /// <summary>
        /// These defaults return null, meaning no custom holders, child list or additional
        /// trackers. The out init function is also null.
        /// </summary>
        public virtual List<RectTransform> GetCustomChildHolders()
        {
            return null;
        }

        public virtual List<object> GetCustomChildList(object value, TypeInstanceTracker parentValue, out TypeInstanceTracker.TrackerInitFunc trackerInitFunc)
        {
            trackerInitFunc = null;
            return null;
        }

        public virtual List<(object, AdditionalTrackerPosition)> GetAdditionalTrackers(TypeInstanceTracker tracker)
        {
            return null;
        }

        /// <summary>
        /// Returns null instead of an empty list, so callers can treat null as "no name limit".
        /// </summary>
        public virtual List<string> GetLimitedNames()
        {
            if (_limitedNames!=null && _limitedNames.Count > 0)
            {
                return _limitedNames;
            }

            return null;
        }

        public virtual float GetChildOffset()
        {
            return 0f;
        }
        
        public virtual float GetChildRectOffset(string name)
        {
            return 0f;
        }
        
        /// <summary>
        /// GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
        /// bottom-right, so index 1 is the top-left corner. The result is the world-space drop from
        /// this row's top edge to the child's top edge. For example, a parent top at y 100 and a
        /// child top at y 80 give 20.
        /// </summary>
        public float GetChildRectOffset(RectTransform child)
        {
            var parentRect = transform as RectTransform;
            var parentTopLeft = new Vector3[4];
            parentRect.GetWorldCorners(parentTopLeft);
            var selfTopLeft = new Vector3[4];
            child.GetWorldCorners(selfTopLeft);

            return parentTopLeft[1].y - selfTopLeft[1].y;
        }
        
        public float InitialHeight
        {
            get
            {
                _initialHeight ??= GetComponent<RectTransform>().rect.height;
                return _initialHeight.Value;
            }
        }

        public float CollapsedHeight
        {
            get
            {
                // When there is no separate collapsed object, the collapsed height falls back to
                // the row's own initial height.
                _collapsedHeight ??= _collapsedVersion != null ? _collapsedVersion.GetComponent<RectTransform>().rect.height : InitialHeight;
                return _collapsedHeight.Value;
            }
        }

        public virtual float GetInitialExpandedHeight(TypeInstanceTracker tracker)
        {
            return InitialHeight;
        }

        /// <summary>
        /// The order of steps matters here. _procedureWindow has to be set before SetTracker,
        /// because the first SetTracker subscribes to its manager's escape key event. External
        /// references are removed before the tracker is swapped and set up again afterwards, so
        /// they move from the old tracker to the new one. QuickUpdate and RefreshToggleState read
        /// _tracker, so they come last.
        /// </summary>
        public virtual void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent, bool isNewSetup)
        {
            Init();

            _nullable = nullable;
            _windowFrame = frame;
            _procedureWindow = _windowFrame.Window;
            _parent = parent;

            if (_label != null)
            {
                _label.text = label;
            }

            SetupTooltip(tracker);

            if (_icon != null)
            {
                // When the tracker's type has no icon sprite, the icon object is hidden instead of
                // keeping the previous sprite.
                var iconSprite = tracker.TypeInfo.IconSprite;
                var hasIcon = iconSprite != null;
                if (hasIcon)
                {
                    _icon.sprite = iconSprite;
                }
                _icon.gameObject.SetActive(hasIcon);
            }

            if (_highlightedBackground != null)
            {
                _highlightImage = _highlightedBackground.GetComponent<Image>();
                // Only a new setup resets the highlight. A reused row keeps whatever highlight is
                // currently running.
                if (isNewSetup)
                {
                    _highlightedBackground.SetActive(false);
                }
            }
            if (_changeSignalBackground != null)
            {
                _changeSignalImage = _changeSignalBackground.GetComponent<Image>();
                if (isNewSetup)
                {
                    _changeSignalBackground.SetActive(false);
                    SetHorizontalBackgroundMargin(0f);
                }
            }

            RemoveFromExternalReferences();
            SetTracker(tracker);
            SetupExternalReferences();
            SetGameObjectName(label);
            gameObject.SetActive(true);
            QuickUpdate();
            RefreshToggleState();
        }
        
        
        /// <summary>
        /// Shows a 1-based position only for rows whose parent tracker is a list. For example, the
        /// third child gives IndexOf 2 + 1 = 3. When the tracker is not found, IndexOf gives -1 + 1
        /// = 0 and the flattened lookup gives -1, and either way the prefix is hidden.
        /// </summary>
        private void ListPrefix()
        {
            if (_prefixTextField == null) return;
            if (_indexPrefix == false || 
                _tracker?.Parent?.NestedTrackers == null || 
                _tracker.Parent.TypeInfo.IsList == false)
            {
                _prefixTextField.gameObject.SetActive(false);
                return;
            }

            int index;
            if (_flattenedIndex)
            {
                index = GetFlattenedIndex(_tracker);
            }
            else
            {
                index = _tracker.Parent.NestedTrackers.IndexOf(_tracker) +1;
            }
            
            if (index > 0)
            {
                _prefixTextField.text = index.ToString();
                _prefixTextField.gameObject.SetActive(true);
            }
            else
            {
                _prefixTextField.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Walks up to the root, then does an iterative preorder depth-first search, counting every
        /// tracker that has the same FieldTag, and returns the 1-based count at which this tracker
        /// is reached. For example, with two groups of two steps each, the first step of the second
        /// group gets 3. It returns -1 for null or when the tracker is not reached.
        /// </summary>
        int GetFlattenedIndex(TypeInstanceTracker tracker)
        {
            if (tracker == null) return -1;

            TypeInstanceTracker root = tracker;
            while (root.Parent != null)
                root = root.Parent;

            int index = 0;
            string fieldTag = tracker.FieldTag;
            Stack<TypeInstanceTracker> stack = new Stack<TypeInstanceTracker>();
            stack.Push(root);

            while (stack.Count > 0)
            {
                TypeInstanceTracker t = stack.Pop();
                if (t == null) continue;
                if (t.FieldTag == fieldTag)
                {
                    index++;
                    if (t == tracker)
                    {
                        return index;
                    }
                }
                var children = t.NestedTrackers;
                if (children != null)
                {
                    // Push in reverse order so that DFS order is preserved
                    for (int i = children.Count - 1; i >= 0; i--)
                    {
                        stack.Push(children[i]);
                    }
                }
            }
            return -1;
        }


        /// <summary>
        /// The label stops receiving raycasts unless a tooltip needs hover on it. When no trigger
        /// is assigned, TryGetComponent stores the label's trigger in _tooltipTrigger, so later
        /// calls reuse it. Without any trigger, the method returns early.
        /// </summary>
        protected virtual void SetupTooltip(TypeInstanceTracker tracker)
        {
            if (_label != null)
                _label.raycastTarget = false;
            if (_tooltipTrigger == null && !(_label?.TryGetComponent(out _tooltipTrigger) ?? false))
                return;
            
            bool hasTooltip = tracker.CustomAttributes.HasTooltip;
            _tooltipTrigger.enabled = hasTooltip; 
            if (hasTooltip)
            {
                if (_label != null)
                    _label.raycastTarget = true;
                _tooltipTrigger.SetTooltip(tracker.CustomAttributes.TooltipText);
            }
        }
        
        private void SetGameObjectName(string label)
        {
        }

        protected virtual void OnDisable()
        {
            // If the game object is disabled we also need to release lock, or else it might remain faulty locked, in case
            // This object is disabled while dragged.
            ReleaseUIBlocker();

            // Any running highlight or change-signal flash is hidden, and the change-signal margin
            // is reset, so that a re-enabled row starts plain.
            if (_highlightedBackground != null)
            {
                _highlightedBackground.SetActive(false);
            }
            
            if (_changeSignalBackground != null)
            {
                _changeSignalBackground.SetActive(false);
                SetHorizontalBackgroundMargin(0);
            }

            foreach (var inputField in _inputFields)
            {
                inputField.MoveTextStartSynergy();
            }
        }
        
        
        
        /// <summary>
        /// Every update here reads _tracker, so this must not run before SetTracker.
        /// </summary>
        public virtual void QuickUpdate()
        {
            UpdateBackground();
            UpdateSelectionBackground();
            UpdateSearchMatchState();
            UpdateHighlightState();
            UpdateSignalChangeState();
            UpdateValidationState();
        }
        
        protected virtual void UpdateValidationState()
        {
            if (_errorIndicator == null) return;
            
            // Returns before the tooltip is updated, so the indicator keeps its old message while
            // it is hidden.
            if (_tracker.IsExpanded && _showErrorWhileExpanded == false)
            {
                _errorIndicator.gameObject.SetActive(false);
                return;
            }
            
            var validationErrorState = _tracker.GetValidationErrorState();
            var (level, msg) = validationErrorState.GetCombinedLevelAndMessage();

            // Levels other than None show the indicator. Only Warning and Error recolour it, and
            // any other level keeps the previous colour.
            _errorIndicator.gameObject.SetActive(level != ValidationErrorLevel.None);
            _errorIndicator.SetTooltip(msg);
            UpdateFixedWidthElementsVisibility();

            switch (level)
            {
                case ValidationErrorLevel.Warning:
                    _errorIndicatorImage.color = _stylesheet.WarningColor;
                    break;
                case ValidationErrorLevel.Error:
                    _errorIndicatorImage.color = _stylesheet.ErrorColor;
                    break;
            }
        }

        /// <summary>
        /// Hook for subclasses, called once at the end of the first SetTracker, after the base
        /// listeners are attached.
        /// </summary>
        protected virtual void SetupCallbacks()
        {
        }
        
        public virtual void RemoveFromExternalReferences(){}
        public virtual void SetupExternalReferences(){}
        public virtual void PreSetUnused(){}

        /// <summary>
        /// Unsubscribes every handler no matter which flags were set. Removing a handler that was
        /// never added does nothing for C# events or UnityEvent.RemoveListener.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_tracker != null)
            {
                _tracker.ClearValidationState();
            }

            _deleteButton?.onClick.RemoveListener(OnDeleteClicked);
            _nullToggle?.onValueChanged.RemoveListener(OnNullToggleChanged);
            _expandToggle?.onValueChanged.RemoveListener(OnExpandToggleChanged);
            
            if (_procedureWindow != null)
            {
                _procedureWindow.Manager.EscapeKeyPressed -= OnEscapeKeyPressed;
            }
            if (_dragHandles != null)
            {
                foreach (var dragHandle in _dragHandles)
                {
                    dragHandle.OnBeginDragEvent -= OnBeginDrag;
                    dragHandle.OnDragEvent -= OnDrag;
                    dragHandle.OnEndDragEvent -= OnEndDrag;
                }
            }

            if (_selectHandles != null)
            {
                foreach (var selectHandle in _selectHandles)
                {
                    selectHandle.OnSelectEvent -= OnSelect;
                }
            }

            if (_hoverHandles != null)
            {
                foreach (var hoverHandle in _hoverHandles)
                {
                    hoverHandle.OnHoverEnterEvent -= OnHoverEnter;
                    hoverHandle.OnHoverExitEvent -= OnHoverExit;
                }
            }

            if (_clickHandles != null)
            {
                foreach (var clickHandle in _clickHandles)
                {
                    clickHandle.OnClickEvent -= OnClick;
                }
            }
        }

        /// <summary>
        /// Switching to a different tracker clears the validation state of the old one. The rest of
        /// this method refreshes the per-tracker state on every call, and only the listener wiring
        /// after the _callbacksSetup check happens once.
        /// </summary>
        protected virtual void SetTracker(TypeInstanceTracker tracker)
        {
            if (_tracker != null && _tracker != tracker)
            {
                _tracker.ClearValidationState();
            }

            _tracker = tracker;
            
            ListPrefix();

            foreach (var childDragRecipient in _dragTargets)
            {
                childDragRecipient.SetTarget(_tracker);
            }

            if (AlwaysExpanded)
            {
                _tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Expanded;
            }

            if (_deleteButton != null)
            {
                // && binds tighter than ||, so the button shows for any child of a list, or for a
                // non-simple row whose value is not null.
                if (_tracker.Parent != null && _tracker.Parent.Prefab.IsList ||
                    !IsSimple && _tracker.Value != null)
                {
                    _deleteButton.gameObject.SetActive(true);
                }
                else
                {
                    _deleteButton.gameObject.SetActive(false);
                }
            }
            
            UpdateFixedWidthElementsVisibility();
            
            if (_callbacksSetup)
            {
                return;
            }

            _callbacksSetup = true;
            
            _deleteButton?.onClick.AddListener(OnDeleteClicked);
            _nullToggle?.onValueChanged.AddListener(OnNullToggleChanged);
            _expandToggle?.onValueChanged.AddListener(OnExpandToggleChanged);
            
            if (_draggable)
            {
                // The escape key handler is subscribed only for draggable rows, because all it
                // does is cancel this row's drag.
                if (_procedureWindow != null)
                {
                    _procedureWindow.Manager.EscapeKeyPressed += OnEscapeKeyPressed;
                }

                if (_dragHandles != null)
                {
                    foreach (var dragHandle in _dragHandles)
                    {
                        dragHandle.OnBeginDragEvent += OnBeginDrag;
                        dragHandle.OnDragEvent += OnDrag;
                        dragHandle.OnEndDragEvent += OnEndDrag;
                    }
                }
            }

            if (_selectable)
            {
                if (_selectHandles != null)
                {
                    foreach (var selectHandle in _selectHandles)
                    {
                        selectHandle.OnSelectEvent += OnSelect;
                    }
                }
            }
            
            if (_hoverable)
            {
                if (_hoverHandles != null)
                {
                    foreach (var hoverHandle in _hoverHandles)
                    {
                        hoverHandle.OnHoverEnterEvent += OnHoverEnter;
                        hoverHandle.OnHoverExitEvent += OnHoverExit;
                    }
                }
            }

            if (_clickable)
            {
                if (_clickHandles != null)
                {
                    foreach (var clickHandle in _clickHandles)
                    {
                        clickHandle.OnClickEvent += OnClick;
                    }
                }
            }

            SetupCallbacks();
        }

        /// <summary>
        /// Only the direct children's own activeSelf is checked, so a child hidden only by an
        /// inactive ancestor still counts as visible.
        /// </summary>
        protected void UpdateFixedWidthElementsVisibility()
        {
            if (_trailingFixedWidthElementsParent == null) return;

            var anyVisible = false;
            foreach (Transform child in _trailingFixedWidthElementsParent.transform)
            {
                anyVisible |= child.gameObject.activeSelf;
            }

            _trailingFixedWidthElementsParent.SetActive(anyVisible);
        }

        protected virtual void UpdateBackground()
        {
            if (_collapsedBackgroundPanel != null)
            {
                _collapsedBackgroundPanel.PanelColor = GetCompositeColor();
            }
        }

        /// <summary>
        /// Returns the nesting colour unless the tracker is inspector-selected, or unless the
        /// window forces the inspector-selection display and the tracker is selected in any way.
        /// _nestedColor keeps its default until SetupBackgroundStyle assigns it.
        /// </summary>
        protected StylableComponent.CviColor GetCompositeColor()
        {
            if (_tracker.IsInspectorSelected == false)
            {
                if (_tracker.Window.ForceInspectorSelectDisplay == false || _tracker.IsAnySelected == false)
                {
                    return _nestedColor;
                }
            }

            return StylableComponent.CviColor.SelectedHighlight;
        }

        protected void UpdateSelectionBackground(bool hoverHighlight = false)
        {
            if (_selectedBackground == null) return;
            
            // The background is shown when the tracker is selected in any way, inspector-selected,
            // or hovered. The colour below falls to Hover only when none of the three selection
            // states applies, which means only the hover case.
            _selectedBackground.SetActive(_tracker.IsAnySelected | hoverHighlight || _tracker.IsInspectorSelected);
            
            if (_selectedBackgroundStylableImage != null)
            {
                _selectedBackgroundStylableImage.Color = _tracker.IsSelected ? StylableComponent.CviColor.Selected : 
                    _tracker.IsSecondarySelected ? StylableComponent.CviColor.Selected : 
                    _tracker.IsInspectorSelected ? StylableComponent.CviColor.Selected : 
                    StylableComponent.CviColor.Hover;
            }
        }

        /// <summary>
        /// This is async void, so the whole body is wrapped and exceptions are logged instead of
        /// escaping, and a failure releases any lock. Only a left-button drag of a list item, or of
        /// a special drag source, starts here.
        /// </summary>
        private async void OnBeginDrag(PointerEventData eventData)
        {
            try
            {
                if (eventData.button != PointerEventData.InputButton.Left)
                {
                    return;
                }

                if (_specialDragSource == false)
                {
                    if (_tracker.Parent == null || _tracker.Parent.Prefab.IsList == false)
                    {
                        return;
                    }
                }
            
                // Any leftover lock is released before a new one is requested, so this row never
                // holds two tokens at once.
                ReleaseUIBlocker();
                _dragLock = await _tracker.Window.Manager.Editor.UIBlocker.ActorWaitForLock("drag " + name);

                if (_dragLock == null)
                {
                    // This means the lock could not be acquired, and that the attempted drag should be ignored.
                    return;
                }
            
                _procedureWindow.Drag.ClearDrag();
                
                Debug.Log("BeginDrag " + this.name + eventData + GetInstanceID());

                _dragInfo = new DragInfo();
                _dragInfo.TheCanvas = GetComponentInParent<Canvas>();
                _dragInfo.CanvasRect = _dragInfo.TheCanvas.transform as RectTransform;
                _dragInfo.OriginalParent = transform.parent;
                _dragInfo.OriginalLocalPos = transform.localPosition;
                // A null camera is what RectTransformUtility expects for a screen-space overlay
                // canvas.
                RectTransformUtility.ScreenPointToWorldPointInRectangle(_dragInfo.CanvasRect,
                    eventData.position, null, out var pos);
                // Storing the offset between the row and the grab point keeps the row from jumping
                // so that its pivot sits under the pointer.
                _dragInfo.StartOffset = transform.position - pos;
                _dragInfo.StartSize = new Vector2(_rect.rect.width, _rect.rect.height);
                // Reparenting to the canvas with worldPositionStays lets the row move freely above
                // the tree, and moving it to the last sibling draws it on top.
                transform.SetParent(_dragInfo.CanvasRect, true);
                transform.SetAsLastSibling();
                _dragInfo.FadeGroup = gameObject.GetComponent<CanvasGroup>();
                // An existing CanvasGroup is reused and marked as used. Otherwise one is added,
                // and EndDrag later marks it for destruction.
                if (_dragInfo.FadeGroup != null)
                    ObjectCleaner.MarkToBeUsed(_dragInfo.FadeGroup);
                else
                    _dragInfo.FadeGroup = gameObject.AddComponent<CanvasGroup>();

                _dragInfo.FadeGroup.alpha = 0.9f;
                _dragInfo.FadeGroup.interactable = true;

                // TestChildDragTarget reads this point on the dragged tracker to find the drop
                // recipient under the pointer.
                _tracker.DragTestPoint = pos;
            
                _procedureWindow.Drag.SetAsDragged(_tracker, this);
            
                _procedureWindow.RequestLayout(JsonWindow.LayoutLevel.Structure, false);
                eventData.Use();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                ReleaseUIBlocker();
            }
        }

        /// <summary>
        /// The token is cleared even when the blocker can no longer be reached, so a later drag
        /// never reuses a stale token.
        /// </summary>
        private void ReleaseUIBlocker()
        {
            if (_dragLock != null)
            {
                if (_tracker?.Window?.Manager?.Editor?.UIBlocker != null) 
                {
                    _tracker.Window.Manager.Editor.UIBlocker.ActorReleaseLock(_dragLock);
                }

                _dragLock = null;
            }
        }

        protected virtual void RightClickMenu(PointerEventData eventData, bool drag){}

        /// <summary>
        /// Keeps the grabbed point under the pointer. For example, with a StartOffset of (-10, 5)
        /// and the pointer at (200, 300), the row moves to (190, 305). Each move requests a layout
        /// so the drop target can update.
        /// </summary>
        private void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            
            if (_dragInfo == null) return;
            
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_dragInfo.CanvasRect, eventData.position, null, out var pos);
            var newPos = pos + _dragInfo.StartOffset;
            transform.position = newPos;

            _tracker.DragTestPoint = pos;
            _procedureWindow.RequestLayout(JsonWindow.LayoutLevel.Structure, false);
            
            eventData.Use();
        }

        /// <summary>
        /// A completed drag tries to perform the drop, and then the objects marked for destruction
        /// are destroyed.
        /// </summary>
        private void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            EndDrag(true);

            ObjectCleaner.DestroyMarkedObjects();
        }

        public void CancelDrag()
        {
            EndDrag(false);
        }

        /// <summary>
        /// _dragInfo is cleared before anything else, so a second call from end drag, escape or
        /// CancelDrag returns at once. The original parent and local position are restored, and the
        /// finally block releases the lock even when the window calls throw.
        /// </summary>
        private void EndDrag(bool tryToPerform)
        {
            if (_dragInfo == null)
            {
                return;
            }

            var dragInfo = _dragInfo;
            _dragInfo = null;

            try
            {
                transform.SetParent(dragInfo.OriginalParent);
                transform.localPosition = dragInfo.OriginalLocalPos;

                ObjectCleaner.MarkToBeDestroyed(dragInfo.FadeGroup);
                
                // This will clear the "DraggedItem" and rebuild the UI.
                _procedureWindow.Drag.ReleaseDragged(_tracker, tryToPerform);

                _procedureWindow.RequestLayout(JsonWindow.LayoutLevel.Structure, false);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                ReleaseUIBlocker();
            }
        }

        private void OnEscapeKeyPressed()
        {
            // The Escape key press was handled outside this script. Only respond if THIS is the target of the drag.
            EndDrag(false);

            ObjectCleaner.DestroyMarkedObjects();
        }

        /// <summary>
        /// Marking the event used makes OnClick return early for that same event object. A right
        /// button also opens the context menu, after the select has run.
        /// </summary>
        private void OnSelect(PointerEventData eventData)
        {
            eventData.Use();
            var isDoubleClick = CheckForDoubleClick();
            DoSelect(isDoubleClick);
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                RightClickMenu(eventData, false);
            }
        }
        
        private void OnClick(PointerEventData eventData)
        {
            // During a drag the click is ignored. It is also ignored when an earlier handler has
            // already used the event.
            if (_procedureWindow.Drag.CurrentlyDragged != null) return; // Avoid triggering OnClick in case of drag.
            if (eventData.used) return; 

            if (_tracker.Window.Editor.ToggleExpandOnClick)
            {
                ToggleExpandOnClick(eventData);
            }
        }
        
        /// <summary>
        /// Does nothing when the toggle or the click area is missing, when the expand toggle is
        /// hidden, or when a visible null toggle is off, meaning the value is null. Setting isOn
        /// raises onValueChanged, which reaches ChangeExpand through OnExpandToggleChanged.
        /// </summary>
        private void ToggleExpandOnClick(PointerEventData eventData)
        {
            if (_expandToggle == null || _expandCollapseClickArea == null || _nullToggle != null && _nullToggle.gameObject.activeSelf && _nullToggle.isOn == false || _expandToggle.gameObject.activeSelf == false)
            {
                return;
            }

            if (RectTransformUtility.RectangleContainsScreenPoint(_expandCollapseClickArea, eventData.pointerCurrentRaycast.screenPosition) == false)
            {
                return;
            }
            
            _expandToggle.isOn = !_expandToggle.isOn;
        }

        /// <summary>
        /// Hover shows the hover background and tells the manager which tracker is hovered. Exit
        /// redraws the background without the hover flag.
        /// </summary>
        protected void OnHoverEnter(PointerEventData eventData)
        {
            eventData.Use();
            UpdateSelectionBackground(true);
            _procedureWindow.Manager.SetHovered(_tracker, true);
        }
        
        protected void OnHoverExit(PointerEventData eventData)
        {
            eventData.Use();
            UpdateSelectionBackground();
            _procedureWindow.Manager.SetHovered(_tracker, false);
        }

        /// <summary>
        /// A select counts as a double click when the same row is selected again within 0.5 s.
        /// After a double click the stored time resets to 0, so a third quick click is not another
        /// double. For example, clicks at 10.0 and 10.3 give a double, but a click at 10.6 gives
        /// 10.6 &lt; 0.5, which is false, so it is a single.
        /// </summary>
        private bool CheckForDoubleClick()
        {
            bool isDoubleClick = false;
            double now = Time.realtimeSinceStartupAsDouble;
            if (_lastSelected == this && now < _lastSelectTime + DOUBLE_CLICK_INTERVAL)
            {
                isDoubleClick = true;
            }

            _lastSelected = this;
            _lastSelectTime = isDoubleClick ? 0 : now;
            return isDoubleClick;
        }

        protected virtual void DoSelect(bool doubleClick, TMP_InputField inputField = null)
        {
            Debug.Log("DoSelect " + _tracker);
            _procedureWindow.Manager.SetSelectedItemManually(_tracker, inputField, doubleClick);
            if (doubleClick)
            {
                DoubleClickTriggered();
            }
            
            // Trigger layout, in case Drag&drop target has changed.
            _procedureWindow.RequestLayout(JsonWindow.LayoutLevel.Structure, false);
        }

        /// <summary>
        /// Lets subclasses run the same selection path as a pointer select, without needing an
        /// event.
        /// </summary>
        protected void SimulateSelect(bool doubleClick)
        {
            DoSelect(doubleClick);
        }

        protected virtual void DoubleClickTriggered()
        {
            Debug.Log("DoubleClickTriggered");
            _doubleClickHandler?.OnDoubleClick(_tracker);
        }
        
        private void OnNullToggleChanged(bool arg0)
        {
#pragma warning disable CS4014
            _tracker.Window.Manager.SetSelectedItemManually(_tracker, null, false);
#pragma warning restore CS4014
            Debug.Log("Tried to change null toggle state " + _nullToggle.isOn);
            // Turning the toggle on creates a new value, and turning it off sets the value to
            // null, both through the tracker's record-and-perform action.
            if (_nullToggle.isOn)
            {
                Debug.Log("TriggerSetOfNewValue");
                TriggerSetOfNewValue();
            }
            else
            {
                Debug.Log("Set to NULL");
                _tracker.RecordAndPerformSetAction(null);
            }
            
            RefreshToggleState();
            _procedureWindow.RequestLayout(JsonWindow.LayoutLevel.Structure, false);
        }

        /// <summary>
        /// Asks ProcedureEditViewSync for a default when it has tracker info. Otherwise a string
        /// gets "" and any other type is created with Activator.CreateInstance, which throws for
        /// types without a public parameterless constructor and yields the default value for value
        /// types.
        /// </summary>
        protected virtual void TriggerSetOfNewValue()
        {
            Debug.Log("Base TriggerSetOfNewValue");
            object defaultValue = null;

            var trackerInfo = CommonSetupScript.StaticReference.ProcedureEditor.GetComponent<ProcedureEditViewSync>();

            if (trackerInfo.TrackerInfo != null)
            {
                defaultValue = trackerInfo.GetDefaultValue(_tracker);
            }
            
            if (defaultValue == null)
            {
                if (_tracker.DisplayType == typeof(string))
                {
                    defaultValue = "";
                }
                else
                {
                    defaultValue = Activator.CreateInstance(_tracker.DisplayType);
                }
            }
            
            _tracker.RecordAndPerformSetAction(defaultValue);
        }

        protected virtual void RefreshToggleState()
        {
            // The null toggle applies when the value is null and the option is not hidden, or when
            // a non-null value's type is nullable and the parent does not discourage null
            // children. It is shown only when the expand toggle is not, and the expand toggle
            // requires a non-null value.
            bool showNullToggle = _nullToggle != null && !_tracker.HideNullOption && _tracker.Value != null && _tracker.TypeInfo.IsNullable && _tracker.Parent?.CustomAttributes?.DiscourageNullInChildren != true || _tracker.Value == null && _nullToggle != null && !_tracker.HideNullOption;
            bool showExpandToggle = _expandToggle != null && _tracker.Value != null;

            if (showNullToggle && !showExpandToggle)
            {
                _nullToggle.gameObject.SetActive(true);
                // SetIsOnWithoutNotify updates the visual state without raising
                // OnNullToggleChanged, which would otherwise record another set action.
                _nullToggle.SetIsOnWithoutNotify(_tracker.Value != null);
            }
            else
            {
                _nullToggle?.gameObject.SetActive(false);
            }
            
            if (HideExpandIfEmpty && _tracker.ChildCount == 0 && showExpandToggle)
            {
                _tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Expanded;
            }

            if (showExpandToggle && AlwaysExpanded == false && (HideExpandIfEmpty == false || _tracker.ChildCount != 0))
            {
                if (_expandToggle != null)
                {
                    _expandToggle.gameObject.SetActive(true);
                    _expandToggle.SetIsOnWithoutNotify(_tracker.IsExpanded);
                }
            }
            else
            {
                _expandToggle?.gameObject.SetActive(false);
            }

            // The expanded and collapsed objects are mutually exclusive and follow the tracker's
            // expansion state.
            if (_expandedVersion != null)
            {
                _expandedVersion.SetActive(_tracker.IsExpanded);
            }
            
            if (_collapsedVersion != null)
            {
                _collapsedVersion.SetActive(!_tracker.IsExpanded);
            }

            // The tracker's HideDeleteButton overrides the visibility chosen in SetTracker.
            if (_deleteButton != null && _tracker.HideDeleteButton)
            {
                _deleteButton.gameObject.SetActive(false);
            }
            
            UpdateValidationState();
            UpdateFixedWidthElementsVisibility();
        }

        private void OnExpandToggleChanged(bool arg0)
        {
            ChangeExpand();
        }

        /// <summary>
        /// forceCollapse wins over every expand reason, and AlwaysExpanded or forceExpand win over
        /// the toggle. Only a change from not collapsed to collapsed collapses the children and
        /// invalidates the cached heights.
        /// </summary>
        protected virtual void ChangeExpand(bool forceExpand = false, bool forceCollapse = false)
        {
            if (_tracker != null)
            {
                var wasCollapsed = _tracker.ExpandedState == TypeInstanceTracker.ExpansionState.Collapsed;
                _tracker.ExpandedState = (AlwaysExpanded || forceExpand || _expandToggle != null && _expandToggle.isOn) && !forceCollapse ? TypeInstanceTracker.ExpansionState.Expanded : TypeInstanceTracker.ExpansionState.Collapsed;
                    
                if (_tracker.ExpandedState == TypeInstanceTracker.ExpansionState.Collapsed && !wasCollapsed)
                {
                    var externalSelection = _tracker.CollapseRecursively(_tracker.Window.Manager);
                    _tracker.InvalidateHeightForThisAndParents();
                    
                    // When CollapseRecursively returns true, the selection moves to this row. The
                    // state is then set to Collapsed again, so the row ends collapsed whatever the
                    // selection step did.
                    if (externalSelection)
                    {
                        DoSelect(false);

                        _tracker.ExpandedState = TypeInstanceTracker.ExpansionState.Collapsed;
                    }
                }
            }
        
            RefreshToggleState();
            _procedureWindow.RequestLayout(JsonWindow.LayoutLevel.Structure, false);
        }

        /// <summary>
        /// A child of a list is deleted through a DeleteActionRecord. A non-simple row outside a
        /// list is set to null instead. A simple row outside a list records nothing, and records
        /// that are not Valid are skipped.
        /// </summary>
        protected virtual void OnDeleteClicked()
        {
            if (_tracker.Parent != null && _tracker.Parent.Prefab.IsList)
            {
                var deleteRecord = new DeleteActionRecord(_tracker);
                if (deleteRecord.Valid)
                {
                    _tracker.Window.UndoStack.RecordAndPerformAction(deleteRecord);
                }
            }
            else
            {
                if (IsSimple == false)
                {
                    // Clear non-list.
                    var setRecord = new SetActionRecord(_tracker, null);
                    if (setRecord.Valid)
                    {
                        _tracker.Window.UndoStack.RecordAndPerformAction(setRecord);
                    }
                }
            }

            // This completely rebuilds the whole structure and updates root pointers.
            CommonSetupScript.StaticReference.ProcedureEditor.WindowManager.ForceRefresh();
        }

        /// <summary>
        /// The as cast yields null when the transform is not a RectTransform, and callers then skip
        /// their layout work.
        /// </summary>
        protected bool EnsureRect()
        {
            if (_rect == null)
            {
                _rect = transform as RectTransform;
            }

            return _rect != null;

        }

        public float GetTopPos()
        {
            return _rect.anchoredPosition.y;
        }

        /// <summary>
        /// The top-stretch anchors and the top-left pivot make position an offset from the parent's
        /// top-left corner, and a zero sizeDelta.x makes the width follow the parent. Only size.y
        /// is used.
        /// </summary>
        public void SetPosition(Vector2 position, Vector2 size)
        {
            if (!EnsureRect()) return;

            _rect.anchorMin = new Vector2(0, 1);
            _rect.anchorMax = new Vector2(1, 1);
            _rect.pivot = new Vector2(0, 1);
        
            _rect.anchoredPosition = position;
            _rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            _rect.sizeDelta = new Vector2(0, _rect.sizeDelta.y);
            _rect.localScale = Vector3.one;
        }

        /// <summary>
        /// Converts the point into the row's local space. The factor is 0 at the bottom edge and 1
        /// at the top. For example, yMin -50, yMax 0 and a point at y -10 give 0.8.
        /// </summary>
        public bool ContainsWorldSpacePoint(Vector3 point, out float heightFactorInRect)
        {
            heightFactorInRect = 0;
            var testPoint = _rect.InverseTransformPoint(point);
            var rect = _rect.rect;
            var isHit = rect.Contains(testPoint);
            if (isHit == false)
            {
                return false;
            }

            heightFactorInRect = Mathf.InverseLerp(rect.yMin, rect.yMax, testPoint.y);
            return true;
        }
        
        /// <summary>
        /// Returns the first child recipient, in GetComponentsInChildren order, that is hit by the
        /// drag point and accepts the dragged tracker.
        /// </summary>
        public virtual bool TestChildDragTarget(TypeInstanceTracker dragged, out IDragRecipient dragRecipient)
        {
            var dragTestPoint = dragged.DragTestPoint;
            dragRecipient = null;
            foreach (var childDragRecipient in _dragTargets)
            {
                if (childDragRecipient.Hit(dragTestPoint))
                {
                    var receiptAttempt = childDragRecipient.GetDragRecipient(dragged);
                    if (receiptAttempt != null)
                    {
                        dragRecipient = receiptAttempt;
                        return true;
                    }
                }
            }

            return false;
        }
        

        /// <summary>
        /// ShouldHighlight is a one-shot request that is cleared once it has been handled. If the
        /// row is inactive, the request is dropped and the background is hidden. Otherwise the
        /// alpha fades from 1 to 0 over 1 s, and CompleteOnDisable makes a disable finish the tween
        /// so that OnComplete hides the background.
        /// </summary>
        private void UpdateHighlightState()
        {
            if (_tracker.ShouldHighlight == false)
            {
                return;
            }

            if (_highlightImage == null)
            {
                return;
            }
            
            _tracker.ShouldHighlight = false;

            if (_highlightTween != null)
            {
                _highlightTween.Kill();
            }

            if (gameObject.activeInHierarchy == false)
            {
                _highlightedBackground.SetActive(false);
                return;
            }

            var startColor = _highlightImage.color;
            startColor.a = 1;
            _highlightImage.color = startColor;

            _highlightedBackground.SetActive(true);
            _highlightTween = _highlightImage.DOFade(0, 1).SetLink(gameObject, LinkBehaviour.CompleteOnDisable).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                _highlightTween.Kill();
                _highlightTween = null;
                _highlightedBackground.SetActive(false);
            });
        }

        /// <summary>
        /// Works like the highlight, but the fade lasts 2 s and uses KillOnDisable, so a disable
        /// skips OnComplete. OnDisable then hides the background and resets the margin itself. The
        /// flag is cleared even when the row is inactive.
        /// </summary>
        private void UpdateSignalChangeState()
        {
            if (_tracker.ShouldSignalChange == false)
            {
                return;
            }

            if (_changeSignalImage == null)
            {
                return;
            }
            
            _tracker.ShouldSignalChange = false;

            var startColor = _changeSignalImage.color;
            startColor.a = 1;
            _changeSignalImage.color = startColor;

            _changeSignalBackground.SetActive(true);

            _changeSignalTween?.Kill();
            // When the image's pivot is below the top edge, both background versions get a 12-unit
            // inset on the left and right during the flash.
            if (_changeSignalImage.rectTransform.pivot.y < 1)
            {
                SetHorizontalBackgroundMargin(12f);
            }
            
            _changeSignalTween = _changeSignalImage.DOFade(0, 2f).SetLink(gameObject, LinkBehaviour.KillOnDisable).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                SetHorizontalBackgroundMargin(0f);
                _changeSignalTween.Kill();
                _changeSignalTween = null;
                _changeSignalBackground.SetActive(false);
            });
        }

        public void UpdateSearchMatchState()
        {
            if (SearchFiltered && _searchHitIndicator != null)
            {
                _searchHitIndicator.SetActive(false);
                UpdateFixedWidthElementsVisibility();
            }

            // Not-searchable trackers return before highlights are cleared or applied, so their
            // labels are left as they are.
            if (_tracker.CustomAttributes.NotSearchable)
            {
                return;
            }
            
            if (_tracker.IsASearchMatch == false)
            {
                ClearHighlights();
            }
            else
            {
                var searchWords = SearchUtility.GetActualSearchWords(_procedureWindow.Search.CurrentSearchTerm);
                HighlightHitsInSearchFields(searchWords);
            }
        }

        /// <summary>
        /// Subclasses override this pair to highlight or clear fields other than
        /// SearchHighlightLabel.
        /// </summary>
        protected virtual void HighlightHitsInSearchFields(string[] searchWords)
        {
            DoHighlightWords(SearchHighlightLabel, searchWords);
        }

        protected virtual void ClearHighlights()
        {
            ClearHighlightWords(SearchHighlightLabel);
        }

        protected void DoHighlightWords(TMP_Text text, string[] searchWords)
        {
            SearchUtility.HighlightWordsInTMP(text, searchWords, highlightColor, null);
        }
        
        protected void DoHighlightWords(TMP_InputField input, string[] searchWords)
        {
            SearchUtility.HighlightWordsInInput(input, searchWords, highlightColor);
        }

        protected void ClearHighlightWords(TMP_Text text)
        {
            SearchUtility.ClearTMPOfHighlight(text);
        }
        
        protected void ClearHighlightWords(TMP_InputField input)
        {
            SearchUtility.ClearInputFieldOfHighlight(input);
        }

        private const string highlightColor = "=#ffff00ff padding=\"0,0,5,5\"";

        /// <summary>
        /// use StringBuilder to append strings to the input
        /// </summary>
        public virtual void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
        {
            var name = tracker.DisplayName;
            if (string.IsNullOrEmpty(name) == false)
            {
                searchBuilder.Append(name);
            }
        }
        
        /// <summary>
        /// The whitelist is applied first and the blacklist overrides it. For example, with limited
        /// [A, B] and excluded [B], "A" is kept while "B" and "C" are excluded.
        /// </summary>
        public virtual bool ExcludeByName(string name)
        {
            var exclude = false;
            if (_limitedNames != null && _limitedNames.Count > 0)
            {
                exclude = !_limitedNames.Contains(name);
            }
            if (_excludedNames != null && _excludedNames.Contains(name))
            {
                exclude = true;
            }

            return exclude;
        }

        /// <summary>
        /// Links the row's input fields into an explicit up/down navigation chain. It returns the
        /// last linked field so the next row can continue the chain.
        /// </summary>
        public virtual Selectable ChainSelectables(Selectable lastSelectable)
        {
            foreach (var inputField in _inputFields)
            {
                lastSelectable = ChainOneSelectable(lastSelectable, inputField);
            }

            return lastSelectable;
        }

        /// <summary>
        /// Inactive or null fields are skipped, and the previous element is returned unchanged.
        /// Navigation is a struct, so it is copied, changed and assigned back. The first element of
        /// a chain gets a null selectOnUp.
        /// </summary>
        public static Selectable ChainOneSelectable(Selectable last, Selectable next)
        {
            if (next == null || next.gameObject.activeInHierarchy == false)
            {
                return last;
            }
            
            if (last != null)
            {
                var lastNav = last.navigation;
                lastNav.mode = Navigation.Mode.Explicit;
                lastNav.selectOnDown = next; 
                last.navigation = lastNav;
            }

            var nextNav = next.navigation;
            nextNav.mode = Navigation.Mode.Explicit;
            nextNav.selectOnUp = last;
            next.navigation = nextNav;

            return next;
        }

        protected void UpdateRefCount(TMP_Text refCountText, string key, ProcedureDependencies.DepClass dClass)
        {
            if (refCountText == null) return;

            refCountText.text = "";
        }

        public virtual void ApplyExtraExpandRules(TypeInstanceTracker typeInstanceTracker)
        { }

        /// <summary>
        /// Checks run in this order: HiddenButActive, then the handler-selection requirement, then
        /// the parent whitelist. The whitelist is compared against the grandparent's LocalId, and
        /// an entry without a grandparent stays visible.
        /// </summary>
        public virtual bool SpecialHide(TypeInstanceTracker entryTracker)
        {
            if (entryTracker.CustomAttributes.HiddenButActive)
                return true;
            
            if (_requireHandlerSelection && entryTracker.Window.Manager.HandlerSelection != entryTracker && !entryTracker.IsAnySelected)
            {
                return true;
            }
            
            if (_showOnlyInParents.Count > 0)
            {
                var parent = entryTracker?.Parent?.Parent;
                if (parent == null)
                {
                    return false;
                }

                if (_showOnlyInParents.Contains(parent.LocalId))
                {
                    return false;
                }

                return true;
            }
            return false;
        }

        // Sets the background margin to indicate signal change
        private void SetHorizontalBackgroundMargin(float margin)
        {
            // Both versions are inset equally: a margin of 12 moves the left edge right by 12 and
            // the right edge left by 12. A margin of 0 restores the full width.
            var collapsedRectTransform = _collapsedVersion.GetComponent<RectTransform>();
            collapsedRectTransform.offsetMin = new Vector2(margin, collapsedRectTransform.offsetMin.y);
            collapsedRectTransform.offsetMax = new Vector2(-margin, collapsedRectTransform.offsetMax.y);
            var expandRectTransform = _expandedVersion.GetComponent<RectTransform>();
            expandRectTransform.offsetMin = new Vector2(margin, expandRectTransform.offsetMin.y);
            expandRectTransform.offsetMax = new Vector2(-margin, expandRectTransform.offsetMax.y);
        }

        /// <summary>
        /// Even levels, after the offset is added, get the bright colour and odd levels the dark
        /// one. For example, level 0 is bright and level 1 is dark.
        /// </summary>
        protected StylableComponent.CviColor GetNestedColor(int nestedLevel)
        {
            nestedLevel += _nestedLevelOffset;
            
            return nestedLevel % 2 == 0? _expandedBackgroundColorBright : _expandedBackgroundColorDark;
        }
        
        private StylableComponent.CviColor _nestedColor;
        public void SetupBackgroundStyle(int nestedLevel)
        {
            // Without a collapsed panel, the colour is left unchanged, because only
            // UpdateBackground uses it through GetCompositeColor.
            if (_collapsedBackgroundPanel == null) return;
            _nestedColor = GetNestedColor(nestedLevel);
        }
    }
}
