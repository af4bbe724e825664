/*
 * Shows live information about the procedure that the editor is currently playing, in a window
 * with three tabs: the scene elements under the player's elements parent, the step groups with the
 * current step and navigation buttons, and the event groups. Init subscribes to the editor's
 * current viewer. OnProcedureViewerChanged then hooks the live player, its elements-parent
 * notifier and the player-state indices, and rebuilds every list. Each rebuild destroys the old
 * rows and stacks freshly instantiated prefabs by hand, adding up a running height that
 * LayoutWindows later uses to size the window within minimum and maximum bounds. Foldout choices
 * live in dictionaries that outlast rebuilds, keyed by group object or, for content, by hierarchy
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.CVI;
using Common.Procedures.Utility;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Utilities;
using Pelberia.Common.Procedures;
using Synergy.StateManager;
using TMPro;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// Runs as a MonoBehaviour. Awake wires the buttons and resizers, OnEnable rebuilds from the
    /// editor's current state, and Update only watches for screen-size changes.
    /// </summary>
    public class RuntimeInfoBar : MonoBehaviour
    {
        [Header("Top bar")]
        [SerializeField]
        private RuntimeInfoTab _contentTab;
        [SerializeField]
        private RuntimeInfoTab _stepsTab;
        [SerializeField]
        private RuntimeInfoTab _eventsTab;
        [SerializeField]
        private Button _previousStepButton;
        [SerializeField]
        private Button _nextStepButton;
        [SerializeField]
        private TMP_Text _stepNumberText;

        [Header("Content holders")]
        [SerializeField]
        private RectTransform _parentRectTransform;
        [SerializeField]
        private RectTransform _mainRectTransform;
        [SerializeField]
        private GameObject _contentGameObject;
        [SerializeField]
        private GameObject _stepsGameObject;
        [SerializeField]
        private GameObject _eventsGameObject;

        [Header("Content hierarchy")]
        [SerializeField]
        private RectTransform _contentContentHolder;
        [SerializeField]
        private ScrollRect _contentScrollView;
        [SerializeField]
        private RectTransform _contentScrollViewContent;
        [SerializeField]
        private RuntimeInfoBarContentEntry _contentEntryPrefab;
        [SerializeField]
        private RectTransform _contentEntryParentPrefab;

        [Header("Steps")]
        [SerializeField]
        private RectTransform _stepsContentHolder;
        [SerializeField]
        private TMP_Text _groupTitleText;
        [SerializeField]
        private TMP_Text _stepTitleText;
        [SerializeField]
        private Toggle _stepsFoldoutToggle;
        [SerializeField]
        private GameObject _stepFoldoutToggleOn;
        [SerializeField]
        private GameObject _stepFoldoutToggleOff;
        [SerializeField]
        private RectTransform _stepsListHolder;
        [SerializeField]
        private ScrollRect _stepsScrollView;
        [SerializeField]
        private RectTransform _stepsScrollViewContent;
        [SerializeField]
        private RuntimeInfoBarStepEntry _stepEntryPrefab;
        [SerializeField]
        private RectTransform _stepEntryParentPrefab;

        [Header("Events")]
        [SerializeField]
        private RectTransform _eventsContentHolder;
        [SerializeField]
        private ScrollRect _eventsScrollView;
        [SerializeField]
        private RectTransform _eventsScrollViewContent;
        [SerializeField]
        private GameObject _noEventsText;
        [SerializeField]
        private RuntimeInfoBarEventsEntry _eventEntryPrefab;
        [SerializeField]
        private RectTransform _eventEntryParentPrefab;

        [Header("Sizing")]
        [SerializeField]
        private float _minContentHeightWhenStepsFoldedIn = 580f;
        [SerializeField]
        private float _minContentHeightWhenStepsFoldedOut = 800f;

        /// <summary>
        /// Added once above and once below every group container in all three lists. It is also the
        /// indent step for nested content and step rows; nested event rows use 80 instead.
        /// </summary>
        private const float VerticalGroupPadding = 30f;

        private ProcedureEditor _procedureEditor;
        private ProcedurePlayerState _playerState;

        /// <summary>
        /// Maps "groupIndex_stepIndex" keys to a 1-based running step number across all groups.
        /// RecalculateStepIndices fills it and GetAggregatedStepIndex reads it.
        /// </summary>
        private readonly Dictionary<string, int> _stepIndexDictionary = new();

        /// <summary>
        /// Keyed by the group instance itself. A step group with no entry falls back to being
        /// folded out only while it is the player's current group, and an event group with no entry
        /// counts as folded in.
        /// </summary>
        private readonly Dictionary<StepGroup, bool> _stepGroupFoldoutState = new();
        private readonly Dictionary<EventGroup, bool> _eventGroupFoldoutState = new();

        /// <summary>
        /// Keyed by the hierarchy path from GetObjectInitialPath rather than by object. A newly
        /// spawned object with the same path therefore inherits the foldout choice, and objects
        /// sharing a path share one state.
        /// </summary>
        private readonly Dictionary<string, bool> _contentEntryFoldoutState = new();
        /// <summary>
        /// Remembers the first path computed for each object, so renaming or reparenting the object
        /// later does not change its foldout key.
        /// </summary>
        private readonly Dictionary<GameObject, string> _contentEntryInitialPath = new();

        /// <summary>
        /// Null means the user has not dragged a resizer on that axis, so LayoutWindows uses the
        /// current width or the proposed height instead. Both are reset whenever the viewer
        /// changes.
        /// </summary>
        private float? _resizedWidth = null;
        private float? _resizedHeight = null;

        /// <summary>
        /// Taken from the main window's size at Awake, before any resize, and used as the lower
        /// bound for width.
        /// </summary>
        private float _minContentWidth;

        /// <summary>
        /// Last screen size that Update has seen, so that a change in window or full-screen mode
        /// triggers a relayout.
        /// </summary>
        private Vector2Int _screenSize;

        /// <summary>
        /// During a rebuild these act as running offsets for the next row. Afterwards they hold
        /// each list's total height, which LayoutWindows reads.
        /// </summary>
        private float _contentCalculatedHeight;
        private float _stepsCalculatedHeight;
        private float _eventsCalculatedHeight;

        /// <summary>
        /// Handles to pending deferred rebuilds, kept so a newer request can stop the older one and
        /// only the last one runs.
        /// </summary>
        private Coroutine _contentViewUpdateCoroutine;
        private Coroutine _stepsViewUpdateCoroutine;

        /// <summary>
        /// Kept so the event handlers can be removed again when the player or notifier changes, and
        /// in OnDestroy.
        /// </summary>
        private ProcedurePlayer _subscribedPlayer;
        private HierarchyChangedNotifier _subscribedNotifier;

        private void Awake()
        {
            _previousStepButton.onClick.AddListener(OnPreviousStepButtonPressed);
            _nextStepButton.onClick.AddListener(OnNextStepButtonPressed);

            _contentTab.Button.onClick.AddListener(OnContentTabButtonPressed);
            _stepsTab.Button.onClick.AddListener(OnStepsTabButtonPressed);
            _eventsTab.Button.onClick.AddListener(OnEventsTabButtonPressed);

            _stepsFoldoutToggle.onValueChanged.AddListener(OnStepsFoldoutChanged);

            _minContentWidth = _mainRectTransform.sizeDelta.x;
            // Passing true includes inactive children, so resizers that are hidden at startup are
            // hooked as well.
            foreach (RuntimeInfoBarResizerButton resizerButton in this.GetComponentsInChildren<RuntimeInfoBarResizerButton>(true))
            {
                resizerButton.OnResized += OnWindowResized;
            }

            _screenSize = new Vector2Int(Screen.width, Screen.height);
        }

        private void OnDestroy()
        {
            // Called with this, the same owner that Init and SubscribeToPlayerStates pass to
            // Subscribe.
            SynergyStateManager.ClearAllSubscriptions(this);

            if (_subscribedPlayer != null)
            {
                _subscribedPlayer.OnElementsParentChanged -= OnProcedureParentChanged;
                _subscribedPlayer = null;
            }

            if (_subscribedNotifier != null)
            {
                _subscribedNotifier.OnChildHierarchyChanged -= OnHierarchyChanged;
                _subscribedNotifier = null;
            }
        }

        private void OnEnable()
        {
            // A normalized vertical position of 1 is the top of a ScrollRect.
            _stepsScrollView.verticalNormalizedPosition = 1f;

            // Content and step foldout states are reset on every enable, while event foldout state
            // is kept because ClearEventViews runs without clearing.
            ClearContentViews(true);
            ClearStepViews(true);
            ClearEventViews();

            // Re-reads the viewer on enable, because changes made while the component was disabled
            // did not rebuild the lists.
            OnProcedureViewerChanged();

            ChangeTab(Tab.Steps);
        }

        private void OnDisable()
        {
            // The content rebuild may still be waiting. It is stopped here because its rows are
            // cleared just below.
            if (_contentViewUpdateCoroutine != null)
            {
                StopCoroutine(_contentViewUpdateCoroutine);
                _contentViewUpdateCoroutine = null;
            }

            ClearEventViews();
            ClearContentViews(true);
        }

        private void Update()
        {
            // Rescale UI if resized externally (e.g. full screen)
            if (Screen.width != _screenSize.x || Screen.height != _screenSize.y)
            {
                _screenSize = new Vector2Int(Screen.width, Screen.height);
                LayoutWindows();
            }
        }

        /// <summary>
        /// Must run before any viewer change can be handled. The subscription calls
        /// OnProcedureViewerChanged whenever CurrentIProcedureViewer changes.
        /// </summary>
        public void Init(ProcedureEditor editor)
        {
            _procedureEditor = editor;

            SynergyStateManager.Subscribe(this, OnProcedureViewerChanged,
                _procedureEditor.ManagerState.CurrentIProcedureViewer);
        }

        /// <summary>
        /// Unsubscribing first keeps exactly one subscription to the current player state's group
        /// and step indices. When there is no player state, the old subscription is removed and
        /// nothing replaces it.
        /// </summary>
        private void SubscribeToPlayerStates()
        {
            SynergyStateManager.Unsubscribe(this, OnStepIndexUpdated);

            if (_playerState == null)
            {
                return;
            }

            SynergyStateManager.Subscribe(this, OnStepIndexUpdated,
                _playerState.StepGroupIndex,
                _playerState.StepIndex);
        }

        private void OnContentTabButtonPressed()
        {
            ChangeTab(Tab.Content);
        }

        private void OnStepsTabButtonPressed()
        {
            ChangeTab(Tab.Steps);
        }

        private void OnEventsTabButtonPressed()
        {
            ChangeTab(Tab.Events);
        }

        private Tab _currentTab;
        /// <summary>
        /// The Show methods rebuild the selected list, but the steps list is rebuilt later through
        /// a coroutine. The LayoutWindows call here may therefore use the old steps height until
        /// that rebuild runs LayoutWindows again.
        /// </summary>
        private void ChangeTab(Tab tab)
        {
            _currentTab = tab;
            switch (_currentTab)
            {
                case Tab.Content:
                    ShowContent();
                    break;
                case Tab.Steps:
                    ShowSteps();
                    break;
                case Tab.Events:
                    ShowEvents();
                    break;
            }

            LayoutWindows();

            _contentTab.RefreshTabState(_currentTab == Tab.Content);
            _stepsTab.RefreshTabState(_currentTab == Tab.Steps);
            _eventsTab.RefreshTabState(_currentTab == Tab.Events);
        }

        /// <summary>
        /// Example: with the events holder at y = -100 and a content height of 400, the proposed
        /// height is 100 + 60 + 400 + 20 = 580. If the parent is 1000 tall, the maximum height is
        /// 880. A user resize to 1200 overrides the proposal and is clamped to 880.
        /// </summary>
        private void LayoutWindows()
        {
            Vector2 minimumContentSize = new Vector2(_minContentWidth,
                _stepsFoldoutToggle.isOn
                    ? _minContentHeightWhenStepsFoldedOut
                    : _minContentHeightWhenStepsFoldedIn);
            // The maximum keeps the window 120 smaller than its parent on each axis.
            Vector2 maximumContentSize = new Vector2(_parentRectTransform.rect.width - 120,
                _parentRectTransform.rect.height - 120);

            // The events holder's offset is used as the header height for every tab, not only the
            // events tab.
            float eventsBottom = Mathf.Abs(_eventsContentHolder.anchoredPosition.y) + 60;
            float proposedHeight = _currentTab switch
            {
                Tab.Content => eventsBottom + _contentCalculatedHeight + 20,
                Tab.Steps => _stepsFoldoutToggle.isOn
                    ? eventsBottom + Mathf.Abs(_stepsListHolder.anchoredPosition.y) + _stepsCalculatedHeight + 20
                    : minimumContentSize.y,
                Tab.Events => eventsBottom + _eventsCalculatedHeight + 20,
                _ => minimumContentSize.y
            };

            _mainRectTransform.sizeDelta = new Vector2(
                Mathf.Clamp(_resizedWidth ?? _mainRectTransform.sizeDelta.x, minimumContentSize.x,
                    maximumContentSize.x),
                Mathf.Clamp(_resizedHeight ?? proposedHeight, minimumContentSize.y, maximumContentSize.y)
            );
        }

        #region Content

        private void ShowContent()
        {
            RebuildContentViews();
        }

        /// <summary>
        /// StartCoroutine cannot run on an inactive object, so requests made while the component is
        /// disabled are dropped. OnEnable rebuilds anyway.
        /// </summary>
        private void RebuildContentViewsDelayed()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }

            // Stopping the pending coroutine collapses several hierarchy or foldout changes into a
            // single rebuild.
            if (_contentViewUpdateCoroutine != null)
            {
                StopCoroutine(_contentViewUpdateCoroutine);
                _contentViewUpdateCoroutine = null;
            }

            _contentViewUpdateCoroutine = StartCoroutine(
                CoroutineRunner.RunAtEndOfFrame(() =>
                {
                    RebuildContentViews();
                }));
        }

        /// <summary>
        /// The local AddEntry recurses depth-first through the element hierarchy and appends each
        /// row below the previous one by advancing _contentCalculatedHeight. The outer loop wraps
        /// each top-level element in a container prefab sized to fit its rows plus padding.
        /// </summary>
        private void RebuildContentViews(bool clearFoldoutState = false, bool forceScrollToTop = false)
        {
            void AddEntry(GameObject entryGameObject, float indent)
            {
                // An object without a HierarchyChangedNotifier is skipped along with its whole
                // subtree.
                if (entryGameObject.GetComponent<HierarchyChangedNotifier>() == null)
                {
                    return;
                }

                RuntimeInfoBarContentEntry entry =
                    Instantiate(_contentEntryPrefab, _contentScrollViewContent, false);
                // The row gets a foldout only when the object has children. Its folded state comes
                // from the path-keyed dictionary.
                entry.Init(entryGameObject, entryGameObject.transform.childCount > 0,
                    IsContentFoldedOut(entryGameObject), OnContentFoldoutToggled, _procedureEditor);

                // Position entry, adjust indent.
                float scrollHeight = -_contentCalculatedHeight;
                entry.RectTransform.anchoredPosition = new Vector2(
                    entry.RectTransform.anchoredPosition.x, scrollHeight);
                entry.RectTransform.offsetMin = new Vector2(indent, entry.RectTransform.offsetMin.y);
                _contentCalculatedHeight += entry.RectTransform.sizeDelta.y;

                // A row reporting a video loses its foldout, and its children are never listed,
                // even if a folded-out state is stored for it.
                if (entry.HasVideo)
                {
                    entry.SetHasFoldout(false);
                    return;
                }

                // Add children (only if in fold-in).
                if (!IsContentFoldedOut(entryGameObject))
                {
                    return;
                }

                // Each level adds 30 to the indent: a top-level element at 0, its children at 30,
                // grandchildren at 60.
                foreach (Transform child in entryGameObject.transform)
                {
                    AddEntry(child.gameObject, indent + VerticalGroupPadding);
                }
            }

            if (_playerState == null || _procedureEditor == null)
            {
                return;
            }

            if (_playerState.Procedure.Value == null)
            {
                return;
            }

            ProcedurePlayer player = _procedureEditor.CurrentLivePlayer;
            if (player == null)
            {
                return;
            }

            // This is called only after all guards pass, so a failed rebuild leaves the previous
            // rows on screen.
            ClearContentViews(clearFoldoutState);

            _contentCalculatedHeight = 0;

            foreach (Transform element in player.ProcedureElementsParent)
            {
                if (element.GetComponent<HierarchyChangedNotifier>() == null)
                {
                    continue;
                }

                // Add parent GameObject.
                float parentScrollHeight = _contentCalculatedHeight;
                var entryParentRectTransform =
                    Instantiate(_contentEntryParentPrefab, _contentScrollViewContent, false);
                // UI siblings draw in hierarchy order, so moving the container first keeps it
                // behind the rows instantiated after it.
                entryParentRectTransform.transform.SetAsFirstSibling();
                entryParentRectTransform.anchoredPosition = new Vector2(
                    entryParentRectTransform.anchoredPosition.x, -_contentCalculatedHeight);
                _contentCalculatedHeight +=
                    VerticalGroupPadding; // Group padding (top of group content / container):

                AddEntry(element.gameObject, 0f);

                _contentCalculatedHeight +=
                    VerticalGroupPadding; // Group padding (bottom of group content / container):
                // The container spans from where its group started to the end of its bottom
                // padding. Example: it starts at 0, then 30 top padding, one 40-tall row and 30
                // bottom padding give a height of 100.
                entryParentRectTransform.sizeDelta = new Vector2(entryParentRectTransform.sizeDelta.x,
                    _contentCalculatedHeight - parentScrollHeight);
            }

            // Sizing the scroll content to the total height makes the ScrollRect range match the
            // stacked rows.
            _contentScrollViewContent.sizeDelta =
                new Vector2(_contentScrollViewContent.sizeDelta.x, _contentCalculatedHeight);

            // Only OnProcedureViewerChanged asks for this. Foldout and hierarchy changes keep the
            // current scroll position.
            if (forceScrollToTop)
            {
                _contentScrollView.verticalNormalizedPosition = 1f;
            }

            LayoutWindows();
        }

        /// <summary>
        /// Destroys every row and container under the scroll content. Passing true also forgets the
        /// foldout states and the cached initial paths.
        /// </summary>
        private void ClearContentViews(bool clearFoldoutState = false)
        {
            foreach (Transform child in _contentScrollViewContent)
            {
                Destroy(child.gameObject);
            }

            if (clearFoldoutState)
            {
                _contentEntryFoldoutState.Clear();
                _contentEntryInitialPath.Clear();
            }
        }

        /// <summary>
        /// Item1 is the object whose row was toggled and Item2 is its new state. The state is
        /// stored under the object's path and the rebuild is deferred.
        /// </summary>
        private void OnContentFoldoutToggled((GameObject, bool) content)
        {
            string assetPath = GetObjectInitialPath(content.Item1);
            _contentEntryFoldoutState[assetPath] = content.Item2;
            RebuildContentViewsDelayed();
        }

        /// <summary>
        /// A path with no stored state counts as folded in, so at first only rows for the top-level
        /// elements are shown.
        /// </summary>
        private bool IsContentFoldedOut(GameObject instanceGameObject)
        {
            string objectPath = GetObjectInitialPath(instanceGameObject);
            return _contentEntryFoldoutState.ContainsKey(objectPath) &&
                _contentEntryFoldoutState[objectPath];
        }

        #endregion

        #region Step list

        private void ShowSteps()
        {
            UpdateStepInfo();
        }

        private void OnPreviousStepButtonPressed()
        {
            // Does nothing when there is no player state or no callback handler.
            _playerState?.CallbackHandler?.UserPreviousStep();
        }

        private void OnNextStepButtonPressed()
        {
            _playerState?.CallbackHandler?.UserNextStep();
        }

        /// <summary>
        /// The argument is ignored and isOn is read directly. The same flag drives the minimum
        /// height in LayoutWindows.
        /// </summary>
        private void OnStepsFoldoutChanged(bool value)
        {
            _stepsListHolder.gameObject.SetActive(_stepsFoldoutToggle.isOn);
            UpdateStepInfo();
        }

        private void UpdateStepListToggleState()
        {
            _stepFoldoutToggleOn.SetActive(_stepsFoldoutToggle.isOn);
            _stepFoldoutToggleOff.SetActive(!_stepsFoldoutToggle.isOn);
        }

        /// <summary>
        /// Refreshes the header texts, the step number and the button states immediately, then
        /// schedules the list rebuild and syncs the foldout icons.
        /// </summary>
        private void UpdateStepInfo()
        {
            if (_playerState?.Procedure?.Value == null)
            {
                return;
            }

            Procedure procedure = _playerState.Procedure.Value;
            int groupIndex = _playerState.StepGroupIndex.Value;
            int stepIndex = _playerState.StepIndex.Value;
            // Indices outside the procedure's ranges resolve to null, which the title helpers
            // render as "-".
            StepGroup stepGroup = groupIndex >= 0 && groupIndex < procedure.StepGroups.Count
                ? procedure.StepGroups[groupIndex]
                : null;
            Step step = stepGroup != null && stepIndex >= 0 && stepIndex < stepGroup.Steps.Count
                ? stepGroup.Steps[stepIndex]
                : null;

            _groupTitleText.text = GetStepGroupTitle(stepGroup);
            _stepTitleText.text = GetStepTitle(step);

            int aggregatedStepIndex = GetAggregatedStepIndex();
            // A missing key gives -1 and an empty procedure gives 0; both display "-".
            _stepNumberText.text = aggregatedStepIndex > 0 ? $"{aggregatedStepIndex}" : "-";

            // Only the first step of the first group disables Previous. Example: group 0 step 0
            // disables it, while group 1 step 0 enables it.
            _previousStepButton.interactable =
                groupIndex > 0 || (groupIndex == 0 && stepIndex > 0);
            // Next is disabled only when the step index is -1, the state that
            // RecalculateStepIndices pairs with a group index equal to the group count.
            _nextStepButton.interactable = stepIndex != -1;

            // Rebuild list.
            RebuildStepViewsDelayed();
            UpdateStepListToggleState();
        }

        /// <summary>
        /// Works like RebuildContentViewsDelayed but goes through CoroutineRunner.RunAtEndOfFrames
        /// with an argument of 5 and forwards both flags to RebuildStepViews.
        /// </summary>
        private void RebuildStepViewsDelayed(bool clearFoldoutState = false, bool forceScrollToTop = false)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }

            if (_stepsViewUpdateCoroutine != null)
            {
                StopCoroutine(_stepsViewUpdateCoroutine);
                _stepsViewUpdateCoroutine = null;
            }

            _stepsViewUpdateCoroutine = StartCoroutine(
                CoroutineRunner.RunAtEndOfFrames(() =>
                {
                    RebuildStepViews(clearFoldoutState, forceScrollToTop);
                }, 5));
        }

        /// <summary>
        /// Every step group always gets a header row with a null step. Its steps are listed under
        /// it only while the group is folded out. Unlike the content list, no component check
        /// filters the rows.
        /// </summary>
        private void RebuildStepViews(bool clearFoldoutState = false, bool forceScrollToTop = false)
        {
            if (_playerState == null || _procedureEditor == null)
            {
                return;
            }

            Procedure procedure = _playerState.Procedure.Value;
            if (procedure == null)
            {
                return;
            }

            ProcedurePlayer player = _procedureEditor.CurrentLivePlayer;
            if (player == null)
            {
                return;
            }

            ClearStepViews(clearFoldoutState);

            _stepsCalculatedHeight = 0;

            foreach (StepGroup stepGroup in procedure.StepGroups)
            {
                // Add parent GameObject.
                float parentScrollHeight = _stepsCalculatedHeight;
                var entryParentRectTransform =
                    Instantiate(_stepEntryParentPrefab, _stepsScrollViewContent, false);
                entryParentRectTransform.transform.SetAsFirstSibling();
                entryParentRectTransform.anchoredPosition = new Vector2(
                    entryParentRectTransform.anchoredPosition.x, -_stepsCalculatedHeight);
                _stepsCalculatedHeight +=
                    VerticalGroupPadding; // Group padding (top of group content / container):

                AddEntry(stepGroup);

                _stepsCalculatedHeight +=
                    VerticalGroupPadding; // Group padding (bottom of group content / container):
                entryParentRectTransform.sizeDelta = new Vector2(entryParentRectTransform.sizeDelta.x,
                    _stepsCalculatedHeight - parentScrollHeight);
            }

            _stepsScrollViewContent.sizeDelta =
                new Vector2(_stepsScrollViewContent.sizeDelta.x, _stepsCalculatedHeight);

            if (forceScrollToTop)
            {
                _stepsScrollView.verticalNormalizedPosition = 1f;
            }

            LayoutWindows();

            void AddEntry(StepGroup stepGroup, Step step = null, float indent = 0)
            {
                RuntimeInfoBarStepEntry entry =
                    Instantiate(_stepEntryPrefab, _stepsScrollViewContent, false);
                // The entry receives the procedure and the player state along with its group and
                // optional step.
                entry.Init(stepGroup, step, IsStepGroupFoldedOut(stepGroup),
                    OnStepGroupFoldoutToggled, procedure, _playerState);

                // Position entry, adjust indent.
                float scrollHeight = -_stepsCalculatedHeight;
                entry.RectTransform.anchoredPosition =
                    new Vector2(entry.RectTransform.anchoredPosition.x, scrollHeight);
                entry.RectTransform.offsetMin = new Vector2(indent, entry.RectTransform.offsetMin.y);
                _stepsCalculatedHeight += entry.RectTransform.sizeDelta.y;

                // Add steps (only if step group).
                if (step != null)
                {
                    return;
                }

                if (!IsStepGroupFoldedOut(stepGroup))
                {
                    return;
                }

                foreach (Step groupStep in stepGroup.Steps)
                {
                    AddEntry(stepGroup, groupStep, indent + VerticalGroupPadding);
                }
            }
        }

        private void ClearStepViews(bool clearFoldoutState = false)
        {
            foreach (Transform child in _stepsScrollViewContent)
            {
                Destroy(child.gameObject);
            }

            if (clearFoldoutState)
            {
                _stepGroupFoldoutState.Clear();
            }
        }

        /// <summary>
        /// Rebuilds immediately rather than through the delayed coroutine used when the step
        /// changes.
        /// </summary>
        private void OnStepGroupFoldoutToggled((RuntimeInfoBarStepEntry, bool) entry)
        {
            _stepGroupFoldoutState[entry.Item1.StepGroup] = entry.Item2;
            RebuildStepViews();
        }

        /// <summary>
        /// A stored choice wins. Otherwise only the group the player is currently in starts folded
        /// out, so the list opens on the current group.
        /// </summary>
        private bool IsStepGroupFoldedOut(StepGroup stepGroup)
        {
            if (stepGroup == null)
            {
                return false;
            }

            if (_stepGroupFoldoutState.TryGetValue(stepGroup, out bool state))
            {
                return state;
            }

            return _playerState.StepGroup.Value == stepGroup;
        }

        #endregion

        #region Event list

        private void ShowEvents()
        {
            RebuildEventViews();
        }

        /// <summary>
        /// Builds group headers and, for folded-out groups, their events. eventIndex numbers events
        /// continuously across groups but only advances for listed events. Example: if group A with
        /// 2 events is folded in and group B is folded out, B's first event gets 1.
        /// </summary>
        private void RebuildEventViews()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }

            ClearEventViews();

            if (_playerState == null || _procedureEditor == null)
            {
                return;
            }

            Procedure procedure = _playerState.Procedure.Value;
            if (procedure == null)
            {
                return;
            }

            _eventsCalculatedHeight = 0;

            int eventIndex = 1;
            foreach (EventGroup eventGroup in procedure.EventGroups)
            {
                // Add parent GameObject.
                float parentScrollHeight = _eventsCalculatedHeight;
                var entryParentRectTransform =
                    Instantiate(_eventEntryParentPrefab, _eventsScrollViewContent, false);
                entryParentRectTransform.transform.SetAsFirstSibling();
                entryParentRectTransform.anchoredPosition = new Vector2(
                    entryParentRectTransform.anchoredPosition.x, -_eventsCalculatedHeight);
                _eventsCalculatedHeight +=
                    VerticalGroupPadding; // Group padding (top of group content / container):

                AddEntry(eventGroup);

                _eventsCalculatedHeight +=
                    VerticalGroupPadding; // Group padding (bottom of group content / container):
                entryParentRectTransform.sizeDelta = new Vector2(entryParentRectTransform.sizeDelta.x,
                    _eventsCalculatedHeight - parentScrollHeight);
            }

            _eventsScrollViewContent.sizeDelta =
                new Vector2(_eventsScrollViewContent.sizeDelta.x, _eventsCalculatedHeight);

            // Unlike the content and steps lists, this list always scrolls back to the top on
            // rebuild.
            _eventsScrollView.verticalNormalizedPosition = 1f;

            // Events count as present only when some group holds at least one event. Empty groups
            // alone still show the no-events text and the primary panel color.
            bool eventsExist = procedure.EventGroups.Any(x => x.Events.Count > 0);
            _eventsScrollView.gameObject.SetActive(eventsExist);
            _noEventsText.SetActive(!eventsExist);

            _eventsGameObject.GetComponent<StylablePanel>().PanelColor = eventsExist
                ? StylableComponent.CviColor.Quaternary
                : StylableComponent.CviColor.Primary;

            LayoutWindows();

            void AddEntry(EventGroup eventGroup, EventConfiguration eventConfiguration = null,
                float indent = 0)
            {
                RuntimeInfoBarEventsEntry entry =
                    Instantiate(_eventEntryPrefab, _eventsScrollViewContent, false);
                entry.Init(eventGroup, eventConfiguration, eventIndex,
                    IsEventGroupFoldedOut(eventGroup), _playerState.CurrentEventState.Value,
                    OnEventGroupFoldoutToggled, _procedureEditor);

                // Position entry, adjust indent.
                float scrollHeight = -_eventsCalculatedHeight;
                entry.RectTransform.anchoredPosition =
                    new Vector2(entry.RectTransform.anchoredPosition.x, scrollHeight);
                entry.RectTransform.offsetMin = new Vector2(indent, entry.RectTransform.offsetMin.y);
                // Event rows are resized to the height they report, rather than keeping the prefab
                // height as content and step rows do.
                entry.RectTransform.sizeDelta = new Vector2(entry.RectTransform.sizeDelta.x, entry.GetHeight());
                _eventsCalculatedHeight += entry.RectTransform.sizeDelta.y;

                // Add events (only if event group).
                if (eventConfiguration != null)
                {
                    return;
                }

                if (!IsEventGroupFoldedOut(eventGroup))
                {
                    return;
                }

                foreach (EventConfiguration childEventConfiguration in eventGroup.Events)
                {
                    // Events are indented by 80 instead of VerticalGroupPadding and are not nested
                    // further.
                    AddEntry(eventGroup, childEventConfiguration, indent + 80);
                    eventIndex++;
                }
            }
        }

        /// <summary>
        /// Every caller in this class uses the default, so event foldout choices persist across
        /// rebuilds and re-enables.
        /// </summary>
        private void ClearEventViews(bool clearFoldoutState = false)
        {
            foreach (Transform child in _eventsScrollViewContent)
            {
                Destroy(child.gameObject);
            }

            if (clearFoldoutState)
            {
                _eventGroupFoldoutState.Clear();
            }
        }

        private void OnEventGroupFoldoutToggled((RuntimeInfoBarEventsEntry, bool) entry)
        {
            // Stored by group instance, followed by an immediate rebuild.
            _eventGroupFoldoutState[entry.Item1.EventGroup] = entry.Item2;
            RebuildEventViews();
        }

        private bool IsEventGroupFoldedOut(EventGroup eventGroup)
        {
            // A missing group or missing entry counts as folded in.
            return eventGroup != null && _eventGroupFoldoutState.GetValueOrDefault(eventGroup);
        }

        #endregion

        /// <summary>
        /// Builds the slash-separated path from the scene root down to the object. Example: "Lamp"
        /// under "Room" under "Elements" gives "Elements/Room/Lamp". The result is cached per
        /// object the first time it is computed.
        /// </summary>
        private string GetObjectInitialPath(GameObject instanceGameObject)
        {
            // Get initial hierarchy path from cached mappings.
            if (_contentEntryInitialPath.TryGetValue(instanceGameObject, out string initialInstancePath))
            {
                return initialInstancePath;
            }

            // Initial path not found: get from hierarchy instead.
            Transform currentInstanceTransform = instanceGameObject.transform;
            string objectPath = currentInstanceTransform.name;
            while (currentInstanceTransform.parent != null)
            {
                currentInstanceTransform = currentInstanceTransform.parent;
                objectPath = $"{currentInstanceTransform.name}/{objectPath}";
            }

            _contentEntryInitialPath[instanceGameObject] = objectPath;
            return objectPath;
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps a single handler on the player even when this
        /// runs many times for the same player. A handler left on a previous player is removed
        /// here.
        /// </summary>
        private void OnProcedureViewerChanged()
        {
            // The handler is moved only when the live player changes. Hooking it also hooks the
            // player's current elements parent.
            ProcedurePlayer player = _procedureEditor.CurrentLivePlayer;
            if (_subscribedPlayer != null && _subscribedPlayer != player)
            {
                _subscribedPlayer.OnElementsParentChanged -= OnProcedureParentChanged;
            }

            _subscribedPlayer = player;
            if (player != null)
            {
                player.OnElementsParentChanged -= OnProcedureParentChanged;
                player.OnElementsParentChanged += OnProcedureParentChanged;
                OnProcedureParentChanged(player.ElementsParent);
            }

            // Without a player state the method stops here. The lists, the step indices and the
            // user resize values are then left as they were.
            _playerState = _procedureEditor.ManagerState.CurrentProcedureViewer?.GetProcedurePlayer()?.State;
            if (_playerState == null)
            {
                return;
            }

            SubscribeToPlayerStates();

            // A new viewer drops the user's manual size so the window fits the new content.
            _resizedWidth = null;
            _resizedHeight = null;

            // Must run before UpdateStepInfo, which reads the indices through
            // GetAggregatedStepIndex.
            RecalculateStepIndices();

            UpdateStepInfo();
            RebuildEventViews();

            // Passing true twice resets the content foldout states and scrolls back to the top for
            // the new procedure.
            RebuildContentViews(true, true);
        }

        /// <summary>
        /// Ensures the elements parent carries a HierarchyChangedNotifier, adding one if needed,
        /// then keeps exactly one handler on it, moving it off a previous notifier. A null parent
        /// is ignored and leaves any earlier notifier hooked.
        /// </summary>
        private void OnProcedureParentChanged(ElementsParent elementsParent)
        {
            if (elementsParent == null)
            {
                return;
            }

            if (!elementsParent.gameObject.TryGetComponent(out HierarchyChangedNotifier notifier))
            {
                notifier = elementsParent.gameObject.AddComponent<HierarchyChangedNotifier>();
            }

            if (_subscribedNotifier != null && _subscribedNotifier != notifier)
            {
                _subscribedNotifier.OnChildHierarchyChanged -= OnHierarchyChanged;
            }

            _subscribedNotifier = notifier;
            notifier.OnChildHierarchyChanged -= OnHierarchyChanged;
            notifier.OnChildHierarchyChanged += OnHierarchyChanged;

            // Calling the handler directly schedules a deferred content rebuild for the new parent
            // right away.
            OnHierarchyChanged(elementsParent.gameObject);

            LayoutWindows();
        }

        private void OnStepIndexUpdated()
        {
            UpdateStepInfo();
        }

        /// <summary>
        /// Only the axes that are provided are stored. A height below 800 folds the steps list in
        /// and one above 800 folds it out, which changes the minimum height. Example: at 700 with
        /// the list open, it closes and the 580 minimum applies. Exactly 800 leaves the toggle
        /// alone.
        /// </summary>
        private void OnWindowResized(float? width, float? height)
        {
            if (width.HasValue)
            {
                _resizedWidth = width.Value;
            }

            if (height.HasValue)
            {
                _resizedHeight = height.Value;

                if (_stepsFoldoutToggle.isOn && _resizedHeight < _minContentHeightWhenStepsFoldedOut)
                {
                    // Setting isOn on a Toggle invokes onValueChanged when the value changes,
                    // which runs OnStepsFoldoutChanged.
                    _stepsFoldoutToggle.isOn = false;
                }
                else if (!_stepsFoldoutToggle.isOn && _resizedHeight > _minContentHeightWhenStepsFoldedOut)
                {
                    _stepsFoldoutToggle.isOn = true;
                }
            }

            LayoutWindows();
        }

        /// <summary>
        /// The argument is ignored; any change under the elements parent schedules one deferred
        /// rebuild.
        /// </summary>
        private void OnHierarchyChanged(GameObject parent)
        {
            RebuildContentViewsDelayed();
        }

        #region Utilities

        /// <summary>
        /// Returns -1 without a player state or when the current index pair has no entry.
        /// </summary>
        private int GetAggregatedStepIndex()
        {
            if (_playerState == null)
            {
                return -1;
            }

            return _stepIndexDictionary.GetValueOrDefault(
                $"{_playerState.StepGroupIndex.Value}_{_playerState.StepIndex.Value}", -1);
        }

        /// <summary>
        /// Example: groups with 2 and 3 steps give 0_0→1, 0_1→2, 1_0→3, 1_1→4, 1_2→5, and the final
        /// key 2_-1→5. Regular keys always use a step of 0 or more, so the final key never collides
        /// with them.
        /// </summary>
        private void RecalculateStepIndices()
        {
            Procedure procedure = _playerState?.Procedure?.Value;
            if (procedure == null)
            {
                return;
            }

            _stepIndexDictionary.Clear();

            int i = 0;
            for (int group = 0; group < procedure.StepGroups.Count; group++)
            {
                for (int step = 0; step < procedure.StepGroups[group].Steps.Count; step++)
                {
                    i++;
                    _stepIndexDictionary.Add($"{group}_{step}", i);
                }
            }

            _stepIndexDictionary.Add($"{procedure.StepGroups.Count}_{-1}", i); // Resolve final step index.
        }

        /// <summary>
        /// Only a null ID falls back to "Step group"; an empty ID is returned as it is.
        /// </summary>
        public static string GetStepGroupTitle(StepGroup stepGroup)
        {
            if (stepGroup == null)
            {
                return "-";
            }

            return stepGroup.ID ?? "Step group";
        }

        /// <summary>
        /// Falls back in order: the step ID, the first operation's display text, that operation's
        /// type display name, and finally "Step". An empty string at any stage moves on to the next
        /// fallback.
        /// </summary>
        public static string GetStepTitle(Step step)
        {
            if (step == null)
            {
                return "-";
            }

            string title = null;
            if (!string.IsNullOrEmpty(step.ID))
            {
                title = step.ID;
            }

            if (string.IsNullOrEmpty(title))
            {
                if ((step.Operations?.Count ?? 0) > 0)
                {
                    title = step.Operations[0].DisplayText;
                }
            }

            if (string.IsNullOrEmpty(title))
            {
                if ((step.Operations?.Count ?? 0) > 0)
                {
                    title = DisplayTypeInfo.GetCachedInfoForType(step.Operations[0].GetType()).TypeDisplayName;
                }
            }

            if (string.IsNullOrEmpty(title))
            {
                title = "Step";
            }

            return title;
        }

        /// <summary>
        /// Follows the same fallback chain as GetStepTitle for an EventStep, ending with "Event
        /// step".
        /// </summary>
        public static string GetEventStepTitle(EventStep eventStep)
        {
            if (eventStep == null)
            {
                return "-";
            }

            string title = null;
            if (!string.IsNullOrEmpty(eventStep.ID))
            {
                title = eventStep.ID;
            }

            if (string.IsNullOrEmpty(title))
            {
                if ((eventStep.Operations?.Count ?? 0) > 0)
                {
                    title = eventStep.Operations[0].DisplayText;
                }
            }

            if (string.IsNullOrEmpty(title))
            {
                if ((eventStep.Operations?.Count ?? 0) > 0)
                {
                    title = DisplayTypeInfo.GetCachedInfoForType(eventStep.Operations[0].GetType()).TypeDisplayName;
                }
            }

            if (string.IsNullOrEmpty(title))
            {
                title = "Event step";
            }

            return title;
        }

        #endregion

        /// <summary>
        /// Chooses which list ChangeTab rebuilds and which calculated height LayoutWindows uses.
        /// </summary>
        private enum Tab
        {
            Content,
            Steps,
            Events
        }
    }
}
