/*
 * Lets the user pick up to ten data points from the first device in an IoT dashboard payload, then
 * spawns that dashboard onto the content board. The device list window opens it through
 * ShowWindow(IotDeviceListWindow, BackendFileInfo), and it takes that window's position and
 * rotation. Back returns to that window; closing, or a successful spawn, hides both windows. Entry
 * callbacks add points to a hash set and remove them again. After each toggle and each
 * repopulation, the counter text and the place button's enabled state are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;

// ReSharper disable AccessToModifiedClosure

namespace Pelberia.Common.ContentSystem {
    public class IotDataPointListWindow : AbstractListWindow {
        #region private fields

        // ReSharper disable once InconsistentNaming
        private const int _maxCount = 10;

        [Header("Additional references")]
        [SerializeField]
        private Button _placeButton;

        [SerializeField]
        private Button _backButton;

        [SerializeField]
        private TMP_Text _counterText;

        #endregion

        #region private properties

        private readonly List<GameObject> _listEntryGameObjects = new List<GameObject>();

        /// <summary>
        /// A point can appear here at most once; ClearList empties the set, so every repopulation
        /// starts with nothing selected.
        /// </summary>
        private readonly HashSet<IotDataPoint> _selectedDataPoints = new HashSet<IotDataPoint>();

        #endregion

        #region public fields

        private IotDeviceListWindow _iotDeviceListWindow;

        private BackendFileInfo _backendFile;
        private IotDevice _iotDevice;

        #endregion

        #region MonoBehaviour

        protected override void Awake() {
            base.Awake();
            _placeButton.onClick.AddListener(OnPlaceButtonClicked);
            _backButton.onClick.AddListener(OnBackButtonClicked);
        }

        #endregion

        #region public methods

        /// <summary>
        /// The file info and device are stored before ShowWindow() because PopulateList reads
        /// _iotDevice; only the first device of the dashboard is used, and First() throws if
        /// Devices is empty.
        /// </summary>
        public void ShowWindow(IotDeviceListWindow iotDeviceListWindow, BackendFileInfo backendFileInfo) {
            _backendFile = backendFileInfo;
            _iotDeviceListWindow = iotDeviceListWindow;
            var iotDashboard = IotDashboard.FromJson(_backendFile.Payload);
            _iotDevice = iotDashboard.Devices.First();
            ShowWindow();
            transform.position = _iotDeviceListWindow.transform.position;
            transform.rotation = _iotDeviceListWindow.transform.rotation;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Back hides this window and reopens the device list without changing the payload.
        /// </summary>
        private void OnBackButtonClicked() {
            HideWindow();
            _iotDeviceListWindow.ShowWindow();
        }

        protected override void OnCloseButtonClicked() {
            base.OnCloseButtonClicked();
            _iotDeviceListWindow.HideWindow();
        }

        /// <summary>
        /// The payload is parsed again and EnabledDataPoints is replaced by the selection; the new
        /// JSON is written into _backendFile.Payload before validation, so the shared file info
        /// keeps the selection even if the spawn fails.
        /// </summary>
        private void OnPlaceButtonClicked() {
            var iotDashboard = IotDashboard.FromJson(_backendFile.Payload);
            iotDashboard.EnabledDataPoints = _selectedDataPoints.ToList();
            _backendFile.Payload = iotDashboard.ToJson();
            // The spawn starts only after validation succeeds, and both windows are hidden only
            // when StartContentSpawn returns true.
            if (CommonSetupScript.StaticReference.ContentBoardSync.ValidateContentSpawn(_backendFile,
                out string errorMessage)) {
                if (CommonSetupScript.StaticReference.ContentBoardSync.StartContentSpawn(_backendFile, transform, out errorMessage)) {
                    HideWindow();
                    _iotDeviceListWindow.HideWindow();
                }
            }

            // errorMessage holds the output of the last call that ran, validation or spawn; when
            // it is set, an error popup appears and the windows stay open.
            if (errorMessage != null) {
                MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings {
                    Message = errorMessage,
                    MessageType = PopupManager.MessageType.Error
                });
            }
        }

        /// <summary>
        /// Selecting is allowed while fewer than _maxCount points are chosen: with 9 selected a
        /// tenth is accepted, with 10 it is not.
        /// </summary>
        private bool IsAllowedToSelectDataPoint(IotDataPoint dataPoint) {
            return _selectedDataPoints.Count < _maxCount;
        }

        /// <summary>
        /// The Contains checks turn repeated toggles into no-ops; the counter is refreshed either
        /// way.
        /// </summary>
        private void OnDataPointToggled(IotDataPoint dataPoint, bool selected) {
            if (selected && !_selectedDataPoints.Contains(dataPoint)) {
                _selectedDataPoints.Add(dataPoint);
            }

            if (!selected && _selectedDataPoints.Contains(dataPoint)) {
                _selectedDataPoints.Remove(dataPoint);
            }

            UpdateCounter();
        }

        /// <summary>
        /// ClearList also clears the selection; with no active content space the method returns and
        /// the list stays empty. Every entry is wired to both callbacks before SetupListEntry runs.
        /// </summary>
        protected override void PopulateList() {
            ClearList();
            if (MonoSingleton<BelvoTo.ContentSystem.ContentSpaceManager>.SafeInstance?.ActiveContentSpace == null) {
                // No active ContentSpace anymore, skipping list update
                return;
            }

            var sectionEntry = AddSection();
            _listEntryGameObjects.Add(sectionEntry.gameObject);

            foreach (IotDataPoint dataPoint in _iotDevice.DataPoints) {
                var splineListEntry = sectionEntry.AddChild(ListEntryPrefab);
                var currentEntry = splineListEntry.GetComponent<IotDataPointListEntry>();
                currentEntry.OnDataPointToggled += OnDataPointToggled;
                currentEntry.IsAllowedToSelectDataPoint += IsAllowedToSelectDataPoint;
                currentEntry.SetupListEntry(dataPoint);
            }

            // The selection was just cleared, so this shows "0 / 10" and disables the place
            // button.
            UpdateCounter();
            base.PopulateList();
        }

        protected override void ClearList() {
            foreach (GameObject listEntryGameObject in _listEntryGameObjects) {
                Destroy(listEntryGameObject);
            }

            _listEntryGameObjects.Clear();
            _selectedDataPoints.Clear();
            base.ClearList();
        }

        /// <summary>
        /// The place button is enabled only while at least one point is selected.
        /// </summary>
        private void UpdateCounter() {
            _counterText.text = _selectedDataPoints.Count + " / " + _maxCount;
            _placeButton.interactable = _selectedDataPoints.Count > 0;
        }

        #endregion
    }
}
