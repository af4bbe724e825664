/*
 * Displays one meeting entry in the browser and starts it on request. AssignValues asks the
 * meetings state whether the meeting is inactive, about to start or live, shows the matching
 * overlay, moves the title and participant blocks, recolors the start button and starts a
 * countdown coroutine for meetings that have not begun. Each frame, Update shows the
 * about-to-start or live overlay only while the general overlay is hidden. Clicking start launches
 * the meeting at once unless it is inactive, in which case a confirmation popup comes first;
 * changing browser mode closes that popup.
 */
using Common.CVI;
using Modules.BackendConnection;
using Modules.SynergyXR_SynergyAppState.Scripts;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.Utilities;

namespace Pelberia.Common.Meetings
{
    public class MeetingsEntryUI : BaseEntryUI
    {
        [Header("General")]
        [SerializeField] private Transform _mask;
        [SerializeField] private GameObject _generalOverlay;
        [SerializeField] private Button _startButton;
        [SerializeField] private OnHoverElement _hoverElement;
        [SerializeField] private TMP_Text _title;
        [SerializeField] private TMP_Text _scheduledTime;
        [SerializeField] private TMP_Text _participantNumber;

        [SerializeField] private Color _activeMeetingColor;
        [SerializeField] private Color _plannedMeetingColor;

        [Header("Planned Overlay")]
        [SerializeField] private GameObject _inactiveOverlayParent;
        [SerializeField] private TMP_Text _timeToMeetingText;

        [Header("About To Start Overlay")]
        [SerializeField] private GameObject _aboutToStartOverlay;
        [SerializeField] private TMP_Text _aboutToStartTime;

        [Header("Started Overlay")]
        [SerializeField] private GameObject _liveNowOverlay;

        private SynergySessionState _sessionState;
        private MeetingsStateHolder _meetingsState;
        private PlatformState _platformState;

        private MeetingsDataEntry _dataEntry;
        private Coroutine _timeToMeetingCoroutine;
        /// <summary>
        /// Button colors captured on the first AssignValues and restored before each recoloring, so
        /// darkened tints never stack across calls.
        /// </summary>
        private ColorBlock _defaultBtnColors;

        private MeetingState _currentState;
        private SynergyPopup _activePopup;

        protected override void Start()
        {
            base.Start();
            _startButton.onClick.AddListener(OnStartButtonClicked);

            // A static event; OnDestroy removes the handler so destroyed entries are not called.
            SessionBrowser.OnBrowserModeChanged += OnBrowserModeChanged;
        }

        private void OnBrowserModeChanged(BrowserMode mode)
        {
            // Close any open popup when the browser mode changes
            ClosePopups();
        }

        private void Update()
        {
            DeactivateLiveNowOverlayOnHover();
        }

        private void DeactivateLiveNowOverlayOnHover()
        {
            if (_currentState == MeetingState.InActive)
            {
                return;
            }

            // The state overlay is active exactly when the general overlay is inactive; comparing
            // activeSelf first avoids calling SetActive every frame.
            bool isHovered = !_generalOverlay.activeSelf;
            if (_currentState == MeetingState.AboutToStart && _aboutToStartOverlay.activeSelf != isHovered)
            {
                _aboutToStartOverlay.SetActive(isHovered);
            }
            else if (_currentState == MeetingState.Live && _liveNowOverlay.activeSelf != isHovered)
            {
                _liveNowOverlay.SetActive(isHovered);
            }
        }

        private void OnDestroy()
        {
            SessionBrowser.OnBrowserModeChanged -= OnBrowserModeChanged;

            if (_startButton != null)
            {
                _startButton.onClick.RemoveAllListeners();
            }

            if (_timeToMeetingCoroutine != null)
            {
                StopCoroutine(_timeToMeetingCoroutine);
                _timeToMeetingCoroutine = null;
            }
        }

        public void AssignValues(MeetingsDataEntry dataEntry)
        {
            // Cache values
            _dataEntry = dataEntry;
            // Singletons are fetched on the first assignment and reused afterwards.
            _sessionState ??= SynergyStateManager.GetSingleton<SynergySessionState>();
            _meetingsState ??= SynergyStateManager.GetSingleton<MeetingsStateHolder>();
            _platformState ??= SynergyStateManager.GetSingleton<PlatformState>();

            // Update UI
            _currentState = _meetingsState.CallbackHandler.GetCurrentMeetingState(dataEntry.MeetingEntry);
            // For each of the three states, exactly one of these overlays ends up active.
            _inactiveOverlayParent.SetActive(_currentState == MeetingState.InActive);
            _aboutToStartOverlay.SetActive(_currentState == MeetingState.AboutToStart);
            _liveNowOverlay.SetActive(_currentState == MeetingState.Live);

            SetTextLayoutParent();
            SetParticipantUiParent();

            // Update button appearance
            if (_defaultBtnColors == default(ColorBlock))
            {
                _defaultBtnColors = _startButton.colors;
            }

            _startButton.colors = _defaultBtnColors;
            ColorBlock newColors = _startButton.colors;

            // About-to-start and live use the active color; inactive and any other state use the
            // planned color.
            newColors.normalColor = _currentState switch
            {
                MeetingState.AboutToStart or MeetingState.Live => _activeMeetingColor,
                _ => _plannedMeetingColor
            };

            if (_currentState == MeetingState.InActive)
            {
                // Inactive buttons get darker variants of the planned color: the value drops by
                // 0.02 for highlight and a further 0.04 for pressed, e.g. 0.80 becomes 0.78 and
                // then 0.74. Other states keep the default highlight and pressed colors.
                Color.RGBToHSV(_plannedMeetingColor, out float h, out float s, out float v);
                newColors.highlightedColor = Color.HSVToRGB(h, s, v -= 0.02f);
                newColors.pressedColor = Color.HSVToRGB(h, s, v -= 0.04f);
            }

            _startButton.colors = newColors;

            // Clicking the start button when the session has not started yet opens a popup the user has
            // to confirm. Once the session has started, the start button immediately launches the session
            if (_currentState == MeetingState.InActive)
            {
                _hoverElement.DeactivateHoverElement();
            }
            else
            {
                _hoverElement.ActivateHoverElement();
            }
            _hoverElement.UpdateDisabledColor();

            // Unity cannot start a coroutine on an inactive behaviour, so the countdown is only
            // started while this component is active and enabled; live meetings need none.
            if ((_currentState != MeetingState.Live) && isActiveAndEnabled)
            {
                if (_timeToMeetingCoroutine != null)
                {
                    StopCoroutine(_timeToMeetingCoroutine);
                    _timeToMeetingCoroutine = null;
                }

                if (_currentState == MeetingState.InActive)
                {
                    _timeToMeetingCoroutine = StartCoroutine(CalculateTimeToPlannedMeeting());
                }
                else if (_currentState == MeetingState.AboutToStart)
                {
                    _timeToMeetingCoroutine = StartCoroutine(CalculateTimeToAboutToStartMeeting());
                }
            }

            // Assign values
            _title.text = _dataEntry.MeetingEntry.title ?? "";
            _scheduledTime.text = CalculateMeetingTimeSpan();
            // Live players over invited participants, e.g. "2 / 5".
            _participantNumber.text = $"{_dataEntry.LiveParticipants} / {_dataEntry.MeetingEntry.participants.Length}";

        }

        private void SetTextLayoutParent()
        {
            // The title's container moves under the inactive overlay for planned meetings, so it
            // is shown and hidden with that overlay, and under the mask otherwise.
            _title.transform.parent.SetParent(_currentState == MeetingState.InActive ? _inactiveOverlayParent.transform : _mask);
        }

        private void SetParticipantUiParent()
        {
            _participantNumber.transform.parent.SetParent(_currentState == MeetingState.InActive ? _inactiveOverlayParent.transform : _mask);
        }

        private IEnumerator CalculateTimeToPlannedMeeting()
        {
            var scheduledTime = _dataEntry.MeetingEntry.startTimeUtc;

            // Refreshes every 5 seconds until the start passes; 1 day, 3 h, 20 min, 40 s shows "1
            // day, 3 hr, 20 min". Only "day" is pluralized, and the text stays at its last value
            // afterwards.
            while (scheduledTime >= System.DateTime.UtcNow)
            {
                System.TimeSpan timeToMeeting = scheduledTime - System.DateTime.UtcNow;
                string day = timeToMeeting.Days == 1 ? "day" : "days";

                _timeToMeetingText.text = $"{timeToMeeting.Days} {day}," +
                                          $" {timeToMeeting.Hours} hr," +
                                          $" {timeToMeeting.Minutes} min";

                yield return new WaitForSeconds(5f);
            }

            yield return null;
        }

        private IEnumerator CalculateTimeToAboutToStartMeeting()
        {
            var scheduledTime = _dataEntry.MeetingEntry.startTimeUtc;

            while (scheduledTime >= System.DateTime.UtcNow)
            {
                System.TimeSpan timeLeft = scheduledTime - System.DateTime.UtcNow;

                // The custom format shows only the minutes and seconds components, e.g. 4 min 7 s
                // gives "04:07"; it is refreshed every second.
                _aboutToStartTime.text = $"{timeLeft:mm\\:ss}";
                yield return new WaitForSeconds(1f);
            }

            yield return null;
        }

        /// <summary>
        /// Both times are shown in local time, with month names from the current culture. A meeting
        /// spanning dates shows day, short month, year and time for each end; a same-day meeting
        /// shows an ordinal day, full month and year, then the two times after a blank line.
        /// </summary>
        private string CalculateMeetingTimeSpan()
        {
            SynergyMeeting entry = _dataEntry.MeetingEntry;

            System.DateTime startTime = entry.startTimeUtc.ToLocalTime();
            System.DateTime endTime = entry.endTimeUtc.ToLocalTime();

            // Check if it's a multi-day session
            if (startTime.Date != endTime.Date)
            {
                return startTime.Day + " " + startTime.ToString("MMM") + " " + startTime.Year + ", " + startTime.ToString("HH:mm") + " - " +
                       "\n" +
                       " \n" +
                       endTime.Day + " " + endTime.ToString("MMM") + " " + endTime.Year + ", " + endTime.ToString("HH:mm");
            }

            return GetDayWithSuffix(startTime) + " " + startTime.ToString("MMMM") + ", " + startTime.Year + " " +
                   "\n" +
                   " \n" +
                   startTime.ToString("HH:mm") + " - " + endTime.ToString("HH:mm");
        }

        /// <summary>
        /// Ordinal suffix: 11, 12 and 13 take "th"; otherwise the last digit decides, e.g. 1st,
        /// 2nd, 23rd, 31st, 14th.
        /// </summary>
        private static string GetDayWithSuffix(System.DateTime date)
        {
            int day = date.Day;

            // Special case for 11th, 12th, and 13th
            if (day % 100 >= 11 && day % 100 <= 13)
            {
                return day + "th";
            }

            return (day % 10) switch
            {
                1 => day + "st",
                2 => day + "nd",
                3 => day + "rd",
                _ => day + "th"
            };
        }

        private void OnStartButtonClicked()
        {
            // About-to-start and live meetings start immediately; only inactive ones ask for
            // confirmation.
            if (_currentState is not MeetingState.InActive)
            {
                StartMeeting();
            }
            else
            {
                ShowConfirmStartMeetingPopup();
            }
        }

        private void StartMeeting()
        {
            // Launches the session with the meeting's space file and meeting data.
            _sessionState.CallbackHandler.StartNewSynergyMeeting(_dataEntry.FileInfo, _dataEntry.MeetingEntry);
        }

        private void ShowConfirmStartMeetingPopup()
        {
            // Any earlier popup is closed first so at most one confirmation is open; Cancel has no
            // action and Ok calls StartMeeting.
            ClosePopups();

            List<PopupButton> buttons = new()
            {
                new PopupButton("Cancel", null, StylableButton.ColorTheme.blue),
                new PopupButton("Ok", StartMeeting, StylableButton.ColorTheme.blue)
            };

            _activePopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
            {
                Header = "Start meeting?",
                Message = "You are about to start this session before the scheduled timeframe.",
                MessageType = PopupManager.MessageType.Information,
                Buttons = buttons
            });
        }

        private void ClosePopups()
        {
            if (_activePopup != null)
            {
                _activePopup.ClosePopup();
            }
        }
    }
}
