/*
 * Turns content-space, storage and multiplayer session events into named analytics events.
 * OnEnable subscribes handlers to the ContentSpaceManager singleton and the serialized
 * MultiplayerManager, and OnDisable removes them; both do nothing when no MultiplayerManager is
 * assigned. The storage manager's content-error handler is attached once storage reports
 * initialization, and a flag records this so later enable and disable cycles attach and detach it
 * too. The session handlers share a start timestamp so the end event can carry a duration.
 */
using System.Collections.Generic;
using Pelberia.Common.Multiplayer;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;

namespace Pelberia.Common.Analytics
{
    public class AnalyticsManager : MonoBehaviour
    {
        [SerializeField, Tooltip("Optional")]
        private Transform _popupParent;
        [SerializeField]
        private MultiplayerManager _multiplayerManager;
        /// <summary>
        /// Taken from ContentSpaceManager.Instance on the first enable rather than serialized.
        /// </summary>
        private ContentSpaceManager _contentSpaceManager;

        private float _remoteSupportStartTime;

        /// <summary>
        /// Set to true only in OnStorageManagerInitialized and never reset, so each later OnEnable
        /// reattaches the error handler that OnDisable detached.
        /// </summary>
        private bool _isStorageManagerInitialized;

        private void OnEnable()
        {
            if (_contentSpaceManager == null)
            {
                _contentSpaceManager = ContentSpaceManager.Instance;
            }

            if (_multiplayerManager == null)
            {
                Debug.LogError($"{nameof(AnalyticsManager)}: No {nameof(MultiplayerManager)} has been set");
                // Returning here skips every subscription; OnDisable makes the same check, so it
                // never removes handlers that were not added.
                return;
            }

            _contentSpaceManager.ContentSpaceCreated += OnContentSpaceCreated;
            _contentSpaceManager.ContentSpaceDeleted += OnContentSpaceDeleted;
            _contentSpaceManager.StorageManagerInitialized += OnStorageManagerInitialized;
            if (_isStorageManagerInitialized)
            {
                var storageManager = _contentSpaceManager.StorageManager;
                storageManager.OnContentError += OnStorageManagerContentError;
            }

            _multiplayerManager.JoinedSession += OnJoinedSession;
            _multiplayerManager.LeftSession += OnLeftSession;
        }

        private void OnDisable()
        {
            if (_multiplayerManager == null)
            {
                return;
            }

            _contentSpaceManager.ContentSpaceCreated -= OnContentSpaceCreated;
            _contentSpaceManager.ContentSpaceDeleted -= OnContentSpaceDeleted;
            _contentSpaceManager.StorageManagerInitialized -= OnStorageManagerInitialized;

            _multiplayerManager.JoinedSession -= OnJoinedSession;
            _multiplayerManager.LeftSession -= OnLeftSession;

            if (_isStorageManagerInitialized)
            {
                var storageManager = _contentSpaceManager.StorageManager;
                storageManager.OnContentError -= OnStorageManagerContentError;
            }
        }

        private void OnContentSpaceCreated()
        {
            // Only the constructor runs and the object is discarded; these names are literals that
            // match the AnalyticsEvents constants.
            _ = new CustomAnalyticsEvent("ContentSpaceCreated", new Dictionary<string, object>());
        }

        private void OnContentSpaceDeleted()
        {
            _ = new CustomAnalyticsEvent("ContentSpaceDeleted", new Dictionary<string, object>());
        }

        private void OnStorageManagerInitialized()
        {
            _isStorageManagerInitialized = true;
            var storageManager = _contentSpaceManager.StorageManager;
            storageManager.OnContentError += OnStorageManagerContentError;
        }

        private void OnStorageManagerContentError(SynergyHttpError errorObj)
        {
            _ = new CustomAnalyticsEvent("ContentWebError", new Dictionary<string, object>
            {
                {"ErrorCode", errorObj.StatusCode},
                {"ErrorText", errorObj.ErrorText},
            });
        }

        private void OnJoinedSession()
        {
            _ = new CustomAnalyticsEvent("SessionJoined", new Dictionary<string, object>());
            _remoteSupportStartTime = Time.realtimeSinceStartup;
        }

        private void OnLeftSession()
        {
            // Unscaled real time: joining at 120.5 and leaving at 300.0 gives 179.5 seconds. A
            // leave with no prior join measures from startup, because the field starts at 0.
            var timeDifference = Time.realtimeSinceStartup - _remoteSupportStartTime;
            _ = new CustomAnalyticsEvent("SessionEnded", new Dictionary<string, object>
            {
                {"DurationSeconds", timeDifference}
            });
        }
    }
}
