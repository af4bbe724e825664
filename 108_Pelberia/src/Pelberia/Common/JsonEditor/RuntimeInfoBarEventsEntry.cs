/*
 * Shows either an event group or a single event of the live procedure as a row, with an on/off
 * toggle that enables or disables events in the live player. Init decides the row kind. A null
 * event configuration makes a group row, which shows a foldout and a title. An event row shows its
 * number, its title, the current step title and a skip-to-next-step button. LateUpdate polls the
 * shared CurrentEventState every frame, syncs the toggle without re-triggering it, and refreshes
 * text and colours when the enabled state or the event's step changes. When the row turns off, the
 * on-state graphic fades out over half a second.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.Procedures;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelvoTo.Utilities;
using FoldoutTransform = System.ValueTuple<Pelberia.Common.JsonEditor.RuntimeInfoBarEventsEntry, bool>;
using Common.CVI;

namespace Pelberia.Common.JsonEditor
{
    public class RuntimeInfoBarEventsEntry : MonoBehaviour
    {
        [SerializeField] private RectTransform _rectTransform;
        [Header("Containers")]
        [SerializeField] private GameObject _eventGroupContainer;
        [SerializeField] private GameObject _eventContainer;
        [Header("Text")]
        [SerializeField] private TMP_Text _eventNumberText;
        [SerializeField] private TMP_Text _eventTitleText;
        [SerializeField] private TMP_Text _stepTitleText;
        [SerializeField] private TMP_Text _eventGroupTitleText;
        [Header("Foldout")]
        [SerializeField] private Toggle _foldoutToggle;
        [SerializeField] private GameObject _foldoutOn;
        [SerializeField] private GameObject _foldoutOff;
        [Header("On/Off toggle")]
        [SerializeField] private Toggle _onToggle;
        [SerializeField] private CanvasGroup _onCanvasGroup;
        [Header("Next step")]
        [SerializeField] private Button _gotoNextStepButton;

        private Action<FoldoutTransform> _onFoldoutToggled = null;
        private ProcedureEditor _procedureEditor = null;
        private CurrentEventState _currentEventState = null;
        /// <summary>
        /// Stays -1 until Init sets it; it is shown as the event's number.
        /// </summary>
        private int _eventIndex = -1;
        /// <summary>
        /// False until UpdateInfo has run with a non-null event state; LateUpdate keeps retrying
        /// until that happens.
        /// </summary>
        private bool _hasUpdatedInfo = false;
        /// <summary>
        /// Time.time of the last frame in which the row was enabled; UpdateOnState uses it to drive
        /// the fade.
        /// </summary>
        private float _lastOnTime = 0f;
        /// <summary>
        /// This event's step index in the live player, or -1 when the event has no entry in
        /// EventStepIndices. Group rows do not use it.
        /// </summary>
        private int _currentStepIndex = -1;
        
        /// <summary>
        /// Seconds the on-state graphic takes to fade from full to zero alpha after the row turns
        /// off.
        /// </summary>
        private const float ToggleOffDelay = 0.5f;
        
        public bool IsEventGroup => EventConfiguration == null;
        public bool IsEvent => EventConfiguration != null;
        public EventGroup EventGroup { get; private set; }
        public EventConfiguration EventConfiguration { get; private set; }
        public RectTransform RectTransform => _rectTransform;
        public int EventIndex => _eventIndex;

        private void Awake()
        {
            _foldoutToggle.onValueChanged.AddListener(OnFoldoutToggled);
            _onToggle.onValueChanged.AddListener(OnToggle);
            _gotoNextStepButton.onClick.AddListener(OnSkipButtonClicked);
        }

        /// <summary>
        /// Refreshes only on a change. For groups that means the toggle disagrees with the computed
        /// state; for events it also covers a move to another step. SetIsOnWithoutNotify keeps this
        /// sync from firing OnToggle, which would enable or disable events again.
        /// </summary>
        private void LateUpdate()
        {
            if (!_hasUpdatedInfo)
                UpdateInfo();

            if (_currentEventState == null)
                return;
            
            bool isEnabled = IsEnabled();

            if (IsEventGroup)
            {
                if (_onToggle.isOn != isEnabled)
                {
                    _onToggle.SetIsOnWithoutNotify(isEnabled);
                    UpdateInfo();
                }
            }
            else
            {
                int oldStepIndex = _currentStepIndex;
                _currentStepIndex = _currentEventState.EventStepIndices.GetValueOrDefault(EventConfiguration.UID, -1);
                // The skip button shows only while the event is enabled and the pointer is over
                // this row.
                _gotoNextStepButton.gameObject.SetActive(isEnabled && RectTransformUtility.RectangleContainsScreenPoint(_rectTransform, InputUtil.GetInputPosition()));
                
                if (_onToggle.isOn != isEnabled || oldStepIndex != _currentStepIndex)
                {
                    _onToggle.SetIsOnWithoutNotify(isEnabled);
                    UpdateInfo();
                }
            }

            UpdateOnState(isEnabled);
        }

        /// <summary>
        /// Resets the cached step index, fade time and info flag, so the first LateUpdate after
        /// Init redraws the row from the new binding.
        /// </summary>
        public void Init(EventGroup eventGroup, EventConfiguration eventConfiguration, int eventIndex, bool isFoldedOut, CurrentEventState currentEventState, Action<FoldoutTransform> onFoldoutToggled, ProcedureEditor procedureEditor)
        {
            EventGroup = eventGroup;
            EventConfiguration = eventConfiguration;
            _onFoldoutToggled = onFoldoutToggled;
            _eventIndex = eventIndex;
            _currentEventState = currentEventState;
            _procedureEditor = procedureEditor;
            
            _hasUpdatedInfo = false;
            _currentStepIndex = -1;
            _lastOnTime = 0;
            
            _foldoutToggle.gameObject.SetActive(IsEventGroup);
            _foldoutToggle.SetIsOnWithoutNotify(isFoldedOut);
            _eventGroupContainer.SetActive(IsEventGroup);
            _eventContainer.SetActive(IsEvent);
            
            if (IsEventGroup)
            {
                var onToggleTransform = _onToggle.GetComponent<RectTransform>();
                // Group rows hide the event container, and their on toggle moves to x = 80 with
                // its y kept.
                onToggleTransform.anchoredPosition = new Vector2(80, onToggleTransform.anchoredPosition.y);
            }
            
            UpdateToggleState();
            gameObject.SetActive(true);
        }

        /// <summary>
        /// A group's toggle switches all of its events together. The info is redrawn at once rather
        /// than waiting for LateUpdate.
        /// </summary>
        private void OnToggle(bool value)
        {
            bool isOn = _onToggle.isOn;
            
            if (IsEventGroup)
            {
                foreach (EventConfiguration eventConfiguration in EventGroup.Events)
                {
                    if (!isOn)
                        _procedureEditor.CurrentLivePlayer.DisableEventConfiguration(eventConfiguration.UID);
                    else
                        _procedureEditor.CurrentLivePlayer.EnableEventConfiguration(eventConfiguration.UID);
                }
            }
            else
            {
                if (!isOn)
                    _procedureEditor.CurrentLivePlayer.DisableEventConfiguration(EventConfiguration.UID);
                else
                    _procedureEditor.CurrentLivePlayer.EnableEventConfiguration(EventConfiguration.UID);
            }
            
            UpdateInfo();
        }
        
        private void OnFoldoutToggled(bool arg0)
        {
            UpdateToggleState();
            _onFoldoutToggled?.Invoke((this, _foldoutToggle.isOn));
        }
        
        /// <summary>
        /// Advances the event to the step after its current one. Nothing happens when the event is
        /// not enabled or its step index is unknown (-1).
        /// </summary>
        private void OnSkipButtonClicked()
        {
            EventState eventState = _currentEventState.EnabledEventStates.GetValueOrDefault(EventConfiguration.UID);
            if (eventState == null || _currentStepIndex < 0)
                return;
                
            eventState.GotoStep(_procedureEditor.CurrentLivePlayer, _currentStepIndex + 1,
                Synergy.SynergyAppState.PlatformState.Type.HybridMultiUser, ProcedureTransitionType.Next);
        }

        private void UpdateToggleState()
        {  
            _foldoutOn.SetActive(_foldoutToggle.isOn);
            _foldoutOff.SetActive(!_foldoutToggle.isOn);
        }
        
        /// <summary>
        /// Alpha is 1 while the row is enabled and falls linearly once it is disabled. For example,
        /// 0.25 s after the last enabled frame it is 1 - 0.25 / 0.5 = 0.5, and from 0.5 s on it
        /// stays at 0.
        /// </summary>
        private void UpdateOnState(bool isEnabled)
        {
            if (isEnabled)
            {
                _lastOnTime = Time.time;
            }

            _onCanvasGroup.alpha = 1 - Mathf.Clamp01((Time.time - _lastOnTime) / ToggleOffDelay);
        }
        
        /// <summary>
        /// The step title falls back in order: first the title from RuntimeInfoBar, then the
        /// display name of the step's first operation type, then "-". A step is looked up only when
        /// the event is enabled and its index lies inside Steps.
        /// </summary>
        private void UpdateInfo()
        {
            if (_currentEventState == null)
                return;

            _hasUpdatedInfo = true;
            
            bool isActive = IsEnabled();
            
            if (IsEventGroup)
            {
                string eventGroupTitle = EventGroup.ID ?? "Event group";
                _eventGroupTitleText.text = eventGroupTitle;
            }
            else
            {
                EventStep eventStep = isActive && (_currentStepIndex >= 0) && (_currentStepIndex < EventConfiguration.Steps.Count) ? EventConfiguration.Steps[_currentStepIndex] : null;
                Operation firstOperation = eventStep?.Operations is { Count: > 0 } ? eventStep.Operations?[0] : null;

                string eventTitle = EventConfiguration.ID ?? "Event";
                string stepTitle = RuntimeInfoBar.GetEventStepTitle(eventStep);
                
                if (string.IsNullOrEmpty(stepTitle) && (firstOperation != null))
                    stepTitle = DisplayTypeInfo.GetCachedInfoForType(firstOperation.GetType()).TypeDisplayName;
                if (string.IsNullOrEmpty(stepTitle))
                    stepTitle = "-";
                
                _eventNumberText.text = _eventIndex.ToString();
                _eventTitleText.text = eventTitle;
                _stepTitleText.text = stepTitle;
            }

            // Every stylable text turns white when the row is enabled and dark grey when it is
            // not. The event number is then recoloured blue, so that override has to come after
            // the loop.
            foreach (StylableText stylableText in GetComponentsInChildren<StylableText>())
            {
                stylableText.TextColor = isActive ? StylableComponent.CviColor.White : StylableComponent.CviColor.GreyDark;
            }

            _eventNumberText.GetComponent<StylableText>().TextColor = isActive ? StylableComponent.CviColor.Blue : StylableComponent.CviColor.GreyDark;
        }

        /// <summary>
        /// Fixed heights: 220 for an event row, 160 for a group row.
        /// </summary>
        public float GetHeight()
        {
            if (!IsEventGroup) return 220f;
            return 160f;
        }

        /// <summary>
        /// A single event is enabled when its UID is in EnabledEventStates. A group counts as
        /// enabled when any of its events is, and as disabled when it has no events.
        /// </summary>
        private bool IsEnabled()
        {
            if (EventConfiguration != null)
                return _currentEventState.EnabledEventStates.ContainsKey(EventConfiguration.UID);

            foreach (EventConfiguration eventConfiguration in EventGroup.Events)
            {
                if (_currentEventState.EnabledEventStates.ContainsKey(eventConfiguration.UID))
                    return true;
            }

            return false;
        }
    }
}
