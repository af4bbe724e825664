/*
 * Lists the active content space's IoT content, one entry per backend file, and passes the chosen
 * file to the data point window. Entries are built in the success callback of
 * ListAllContentOfType, filtered by the included tags. On failure, the error callback logs and
 * shows a popup instead. IotDataPointListWindow must be assigned before a device is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;
using Synergy.Modules.PopupSystem;

// ReSharper disable AccessToDisposedClosure

namespace Pelberia.Common.ContentSystem {
    public class IotDeviceListWindow : AbstractListWindow {
        #region private fields

        private readonly List<GameObject> _listEntryGameObjects = new List<GameObject>();

        #endregion

        #region public fields

        public IotDataPointListWindow IotDataPointListWindow { get; set; }

        #endregion

        #region private methods

        /// <summary>
        /// Passes itself so the data point window can copy its position and return to it on back or
        /// close.
        /// </summary>
        private void OnDeviceSelected(BackendFileInfo backendFile) {
            HideWindow();
            IotDataPointListWindow.ShowWindow(this, backendFile);
        }

        /// <summary>
        /// With no active content space the method returns right after clearing, leaving the list
        /// empty.
        /// </summary>
        protected override void PopulateList() {
            ClearList();
            if (MonoSingleton<BelvoTo.ContentSystem.ContentSpaceManager>.SafeInstance?.ActiveContentSpace == null) {
                // No active ContentSpace anymore, skipping list update
                return;
            }

            // base.PopulateList runs only inside the success callback, after the entries exist; on
            // the error path it is not called.
            MonoSingleton<BelvoTo.ContentSystem.ContentSpaceManager>.Instance.ListAllContentOfType(ContentType.Iot, backendFiles => {
                var sectionEntry = AddSection();
                _listEntryGameObjects.Add(sectionEntry.gameObject);

                foreach (BackendFileInfo dataPoint in backendFiles) {
                    var dataPointListEntry = sectionEntry.AddChild(ListEntryPrefab);
                    var currentEntry = dataPointListEntry.GetComponent<IotDeviceListEntry>();
                    currentEntry.OnDeviceSelected += OnDeviceSelected;
                    currentEntry.SetupListEntry(dataPoint);

                    // Both the section and each entry are tracked, so ClearList destroys them on
                    // the next repopulation.
                    _listEntryGameObjects.Add(dataPointListEntry);
                }

                base.PopulateList();
            }, MonoSingleton<BelvoTo.ContentSystem.ContentSpaceManager>.Instance.ContentSystemManager.TagCollection.IncludedTags,
                error => {
                    Debug.LogError("Listing IoT content failed: " + error);
                    MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings() {
                        Message = "Error loading IoT devices. Please try again.",
                        MessageType = PopupManager.MessageType.ERROR
                    });
                }, null, true, false);
        }

        protected override void ClearList() {
            foreach (GameObject listEntryGameObject in _listEntryGameObjects) {
                Destroy(listEntryGameObject);
            }

            _listEntryGameObjects.Clear();
            base.ClearList();
        }

        #endregion
    }
}
