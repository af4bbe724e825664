/*
 * Awake collects every WristButton under this object, inactive ones included, and wires each click
 * to Press. Press switches on the button's function and raises the matching event with what that
 * function needs. Events with no subscriber are skipped. Group buttons open or close menu pages
 * directly, and the closing of the configured drawing group is passed on as its own event. The
 * video call buttons are shown and enabled from a state asked of one provider delegate, once in
 * Awake and again on each call to UpdateRemoteVideoButtons.
 */
using System;
using System.Linq;
using BelvoTo.ContentSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelvoTo.Synergy.Shared.WristMenu
{
    /// <summary>
    /// The functions of the wrist menu's buttons as events: the setup scripts and managers
    /// subscribe to the functions they provide, and a press raises the button's function.
    /// </summary>
    public class WristMenuFunctions : MonoBehaviour
    {
        /// <summary>Whether the video call buttons apply, and which of them may be pressed.</summary>
        public struct RemoteVideoState
        {
            /// <summary>
            /// With Enabled off, both call buttons are hidden. With it on, the start button is
            /// always shown but can be pressed only with CanStart, while the stop button is shown
            /// and pressable only with CanStop.
            /// </summary>
            public bool Enabled;
            public bool CanStart;
            public bool CanStop;
        }

        public event Action OnExitEvent;
        public event Action<WristButton> OnSaveEvent;
        public event Action<ContentType> OnContentEvent;
        public event Action OnEquipmentEvent;
        public event Action OnParticipantListEvent;
        public event Action OnEnvironmentListEvent;
        public event Action OnSpaceReportEvent;
        public event Action OnAttentionPing;
        public event Action<WristButton> OnCaptureImageEvent;
        public event Action<WristButton> OnTextClickEvent;
        public event Action<WristButton, MeasurementAxisLock> OnMeasurementClickedEvent;
        public event Action<WristButton> OnCMSwaplickedEvent;
        public event Action<WristButton> OnInchesSwapClickedEvent;
        public event Action<WristButton> OnWebBrowserClickEvent;
        /// <summary>
        /// A tips press always passes true.
        /// </summary>
        public event Action<bool> OnTipsAndTricksEvent;
        /// <summary>A pen of a colour (its index) is taken from a button.</summary>
        public event Action<WristButton, BaseEventData, int> OnPenColorGrabEvent;
        public event Action<WristButton> OnBoardClickEvent;
        public event Action<WristButton, BaseEventData> OnEraserGrabEvent;
        public event Action<WristMenuGroup> OnDrawingMenuGroupClosed;
        public event Action<WristButton> OnMuteAllOthersEvent;
        public event Action<bool> On3DDrawingAllowedEvent;
        public event Action ProcedurePanelUpdate;
        public event Action ProcedureRepeatSpeakEvent;
        public event Action ProcedurePreviousOperationEvent;
        public event Action ProcedureNextOperationEvent;
        public event Action<WristButton> OnBeaconStandardEvent;
        public event Action<WristButton> OnBeaconArrowEvent;
        public event Action<WristButton> OnBeaconCircleEvent;
        public event Action<WristButton> OnBeaconDeleteAllEvent;
        public event Action<WristButton> OnVideoCallStart;
        public event Action<WristButton> OnVideoCallStop;

        /// <summary>Asked for the video call state when the call buttons are updated; one provider at a time.</summary>
        public Func<RemoteVideoState> RequestRemoteVideoState;

        /// <summary>
        /// Only the closing of this group raises OnDrawingMenuGroupClosed.
        /// </summary>
        [SerializeField] private WristMenuGroup _drawingGroup;

        /// <summary>
        /// Stays empty until Awake, so UpdateRemoteVideoButtons called earlier changes nothing.
        /// </summary>
        private WristButton[] _buttons = Array.Empty<WristButton>();

        private void Awake()
        {
            // Including inactive buttons wires the buttons on closed pages too; buttons added
            // after Awake are not wired.
            _buttons = GetComponentsInChildren<WristButton>(true);
            foreach (var button in _buttons)
            {
                // The lambda captures this copy, so each listener presses its own button.
                var pressed = button;
                // A click is the event system's event (the grabbing functions read it).
                button.Button.onClick.AddListener(() => Press(pressed, new BaseEventData(EventSystem.current)));
            }
            // Groups are also found with inactive ones included; a group added after Awake is
            // never heard closing.
            foreach (var group in GetComponentsInChildren<WristMenuGroup>(true))
            {
                group.Closed += OnGroupClosed;
            }
            // Sets the start state. A provider assigned after Awake takes effect only when
            // UpdateRemoteVideoButtons is called again.
            UpdateRemoteVideoButtons();
        }

        /// <summary>Shows the call buttons as the video call state allows (hidden when calls do not apply).</summary>
        public void UpdateRemoteVideoButtons()
        {
            // With no provider, the default state is all false, so both call buttons are hidden.
            // Example: Enabled and CanStart true with CanStop false shows a pressable start button
            // and hides the stop button.
            var state = RequestRemoteVideoState?.Invoke() ?? default;
            foreach (var button in _buttons)
            {
                if (button.Function == WristFunction.VideoCallStart)
                {
                    button.gameObject.SetActive(state.Enabled);
                    button.Button.interactable = state.CanStart;
                }
                else if (button.Function == WristFunction.VideoCallStop)
                {
                    // The stop button needs both flags to show, whereas the start button shows on
                    // Enabled alone.
                    button.gameObject.SetActive(state.Enabled && state.CanStop);
                    button.Button.interactable = state.CanStop;
                }
            }
        }

        /// <summary>Raises the button's function; grabbing buttons pass the pointer's event data.</summary>
        public void Press(WristButton button, BaseEventData eventData)
        {
            // Every function except None has a case below; None does nothing.
            switch (button.Function)
            {
                case WristFunction.OpenGroup:
                    OpenGroup(button.Group);
                    break;
                case WristFunction.CloseGroup:
                    // A close button without a group does nothing.
                    if (button.Group != null) button.Group.Close();
                    break;
                case WristFunction.Exit: OnExitEvent?.Invoke(); break;
                case WristFunction.Save: OnSaveEvent?.Invoke(button); break;
                // Passes the content type set on the button, which is Model unless changed in the
                // inspector.
                case WristFunction.Content: OnContentEvent?.Invoke(button.ContentType); break;
                case WristFunction.Equipment: OnEquipmentEvent?.Invoke(); break;
                case WristFunction.ParticipantList: OnParticipantListEvent?.Invoke(); break;
                case WristFunction.EnvironmentList: OnEnvironmentListEvent?.Invoke(); break;
                case WristFunction.SpaceReport: OnSpaceReportEvent?.Invoke(); break;
                case WristFunction.AttentionPing: OnAttentionPing?.Invoke(); break;
                case WristFunction.CaptureImage: OnCaptureImageEvent?.Invoke(button); break;
                case WristFunction.Text: OnTextClickEvent?.Invoke(button); break;
                case WristFunction.Measurement: OnMeasurementClickedEvent?.Invoke(button, button.AxisLock); break;
                case WristFunction.SwapToCentimetres: OnCMSwaplickedEvent?.Invoke(button); break;
                case WristFunction.SwapToInches: OnInchesSwapClickedEvent?.Invoke(button); break;
                case WristFunction.WebBrowser: OnWebBrowserClickEvent?.Invoke(button); break;
                case WristFunction.TipsAndTricks: OnTipsAndTricksEvent?.Invoke(true); break;
                // On a click, the event data is the fresh BaseEventData built in Awake, carrying
                // only the current event system. Other callers may pass their pointer's data.
                case WristFunction.PenColor: OnPenColorGrabEvent?.Invoke(button, eventData, button.ColorIndex); break;
                case WristFunction.Board: OnBoardClickEvent?.Invoke(button); break;
                case WristFunction.Eraser: OnEraserGrabEvent?.Invoke(button, eventData); break;
                case WristFunction.MuteAllOthers: OnMuteAllOthersEvent?.Invoke(button); break;
                // Allow and disallow share one event and differ only in the flag.
                case WristFunction.Allow3DDrawing: On3DDrawingAllowedEvent?.Invoke(true); break;
                case WristFunction.Disallow3DDrawing: On3DDrawingAllowedEvent?.Invoke(false); break;
                case WristFunction.ProcedurePanel: ProcedurePanelUpdate?.Invoke(); break;
                case WristFunction.ProcedureRepeatSpeak: ProcedureRepeatSpeakEvent?.Invoke(); break;
                case WristFunction.ProcedurePreviousOperation: ProcedurePreviousOperationEvent?.Invoke(); break;
                case WristFunction.ProcedureNextOperation: ProcedureNextOperationEvent?.Invoke(); break;
                case WristFunction.BeaconStandard: OnBeaconStandardEvent?.Invoke(button); break;
                case WristFunction.BeaconArrow: OnBeaconArrowEvent?.Invoke(button); break;
                case WristFunction.BeaconCircle: OnBeaconCircleEvent?.Invoke(button); break;
                case WristFunction.BeaconDeleteAll: OnBeaconDeleteAllEvent?.Invoke(button); break;
                case WristFunction.VideoCallStart: OnVideoCallStart?.Invoke(button); break;
                case WristFunction.VideoCallStop: OnVideoCallStop?.Invoke(button); break;
            }
        }

        /// <summary>Opens a page of the menu; the others close.</summary>
        public void OpenGroup(WristMenuGroup group)
        {
            if (group == null)
            {
                return;
            }
            // Groups are searched anew on each call, so every other group, open or not, is closed
            // before the chosen one opens.
            foreach (var other in GetComponentsInChildren<WristMenuGroup>(true).Where(g => g != group))
            {
                other.Close();
            }
            group.Open();
        }

        private void OnGroupClosed(WristMenuGroup group)
        {
            // Closings of other groups are heard but not passed on.
            if (group == _drawingGroup)
            {
                OnDrawingMenuGroupClosed?.Invoke(group);
            }
        }
    }
}
