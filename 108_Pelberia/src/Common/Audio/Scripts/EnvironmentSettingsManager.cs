/*
 * Keeps one set of environment audio and spatial-falloff settings for the loaded content space,
 * applies it to the environment's audio sources and to the session state, and shares it between
 * Photon clients. Content-space events drive a load sequence. Environment load collects the audio
 * sources and mutes them. Content-space load adopts the space's stored settings. Loading-complete
 * unmutes the sources and sets up a networked sync object. The master client creates that object
 * as a room object, and other clients wait for it and then ask the master for its settings. Each
 * change raises OnSettingsChanged, which also writes a new instance back to the active content
 * space.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Pelberia.Common.Setup;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.Assertions;
using BelvoTo.ContentSystem;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;

namespace Common.Audio.Scripts
{
    public class EnvironmentSettingsManager : MonoSingleton<EnvironmentSettingsManager>
    {
        /// <summary>
        /// InstantiateRoomObject is given only this prefab's name, not the reference, so Photon
        /// must be able to find the prefab by that name.
        /// </summary>
        [SerializeField] private EnvironmentSettingsNetworkSync _environmentSettingsNetworkSyncPrefab;

        public event Action<EnvironmentSettings> OnSettingsChanged;

        /// <summary>
        /// Working settings. Content-space load, remote changes and Reset replace the whole object;
        /// the setters and the loading mute change single fields on it.
        /// </summary>
        private EnvironmentSettings _environmentSettings = EnvironmentSettings.DefaultEnvironmentSettings;

        /// <summary>
        /// One entry per environment AudioSource, holding the volume it had when found. Filled on
        /// environment load and emptied by Reset.
        /// </summary>
        private readonly List<AudioSourceState> _audioSourceStates = new List<AudioSourceState>();
        
        /// <summary>
        /// On the master this comes from InstantiateRoomObject; on other clients it comes from
        /// OnNetworkSyncInstantiated. While it is null, the setters change only local state and
        /// send nothing.
        /// </summary>
        private EnvironmentSettingsNetworkSync _environmentSettingsNetworkSync;

        /// <summary>
        /// Set when a non-master client finishes loading before its sync object has arrived;
        /// OnNetworkSyncInstantiated then sends the deferred request.
        /// </summary>
        private bool _settingsRequestPending;

        
        /// <summary>
        /// Null until the async lookup in Awake finishes. The ?. calls mean any change made before
        /// then skips the session state.
        /// </summary>
        private SynergySessionState _sessionState;


        /// <summary>
        /// Returns a new instance constructed from the current settings rather than the field
        /// itself.
        /// </summary>
        public EnvironmentSettings EnvironmentSettings => new(_environmentSettings);

        public float EnvironmentAudioVolume
        {
            get => _environmentSettings.EnvironmentAudioVolume;
            // Volume is sent with the delay flag, so the sync object collapses a quick run of
            // volume changes into fewer messages.
            set
            {
                _environmentSettings.EnvironmentAudioVolume = value;
                SetVolumeOnAudioSources();
                if (_environmentSettingsNetworkSync != null)
                    _environmentSettingsNetworkSync.SendSettings(_environmentSettings, true);
                OnSettingsChanged?.Invoke(_environmentSettings);
            }
        }

        public bool EnvironmentAudioMuted
        {
            get => _environmentSettings.EnvironmentAudioMuted;
            // Mute is sent at once, without the delay.
            set
            {
                _environmentSettings.EnvironmentAudioMuted = value;
                SetVolumeOnAudioSources();
                if (_environmentSettingsNetworkSync != null)
                    _environmentSettingsNetworkSync.SendSettings(_environmentSettings);
                OnSettingsChanged?.Invoke(_environmentSettings);
            }
        }

        public float SpatialFalloffDistance
        {
            get => _environmentSettings.SpatialFalloffDistance;
            // Distance goes to the session state rather than to the audio sources, then is sent
            // delayed like volume.
            set
            {
                _environmentSettings.SpatialFalloffDistance = value;

                _sessionState?.SpatialFalloff.Set(_environmentSettings.SpatialFalloffDistance);

                if (_environmentSettingsNetworkSync != null)
                    _environmentSettingsNetworkSync.SendSettings(_environmentSettings, true);

                OnSettingsChanged?.Invoke(_environmentSettings);
            }
        }

        public bool SpatialFalloffEnabled
        {
            get => _environmentSettings.SpatialFalloffEnabled;
            // Like the distance setter, but sent at once.
            set
            {
                _environmentSettings.SpatialFalloffEnabled = value;

                _sessionState?.SpatialFalloffEnabled.Set(_environmentSettings.SpatialFalloffEnabled);

                if (_environmentSettingsNetworkSync != null)
                    _environmentSettingsNetworkSync.SendSettings(_environmentSettings);

                OnSettingsChanged?.Invoke(_environmentSettings);
            }
        }

        /// <summary>
        /// Async void: Reset and the subscription run only after the session-state lookup
        /// completes, which can be after Start. Reset runs before UpdateContentSpaceSettings is
        /// subscribed, so its notification does not write defaults into a content space.
        /// </summary>
        private async void Awake()
        {
            _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
            Reset();
            OnSettingsChanged += UpdateContentSpaceSettings;
        }

        private void Start()
        {
            CommonSetupScript.StaticReference.ContentSystemLoaderBase.OnLoadingProcessComplete += OnSpaceCompletelyLoaded;
            ContentSpaceManager.Instance.EnvironmentLoaded += OnEnvironmentLoaded;
            ContentSpaceManager.Instance.ContentSpaceLoaded += OnContentSpaceLoaded;
            ContentSpaceManager.Instance.OnContentSpaceDeactivatedEvent += OnContentSpaceDeactivated;
        }

        /// <summary>
        /// Checks SafeInstance so unsubscribing still works when no content-space manager exists.
        /// The sync object is only forgotten here, not destroyed.
        /// </summary>
        private void OnDisable()
        {
            if (ContentSpaceManager.SafeInstance != null)
            {
                ContentSpaceManager.SafeInstance.EnvironmentLoaded -= OnEnvironmentLoaded;
                ContentSpaceManager.SafeInstance.ContentSpaceLoaded -= OnContentSpaceLoaded;
                ContentSpaceManager.SafeInstance.OnContentSpaceDeactivatedEvent -= OnContentSpaceDeactivated;
            }

            CommonSetupScript.StaticReference.ContentSystemLoaderBase.OnLoadingProcessComplete -= OnSpaceCompletelyLoaded;
            _environmentSettingsNetworkSync = null;
        }
        
        /// <summary>
        /// Listener on OnSettingsChanged. It gives the active content space its own new instance
        /// built from the settings, so later field edits here do not go through a shared object.
        /// </summary>
        private void UpdateContentSpaceSettings(EnvironmentSettings settings)
        {
            //in case of empty scene, there is no active content space
            if (ContentSpaceManager.SafeInstance?.ActiveContentSpace == null)
            {
                return;
            }
            
            ContentSpaceManager.SafeInstance.ActiveContentSpace.EnvironmentSettings = new EnvironmentSettings(settings);
        }
        
        /// <summary>
        /// First step of loading. It records the sources and their current volumes, then silences
        /// them through the mute flag.
        /// </summary>
        private void OnEnvironmentLoaded()
        {
            FindAllAudioSources();
            MuteLocalWhileLoading(true);
        }

        /// <summary>
        /// Only replaces the settings. The sources get the new values when loading completes and
        /// MuteLocalWhileLoading(false) applies them.
        /// </summary>
        private void OnContentSpaceLoaded(ContentSpace contentSpace)
        {
            _environmentSettings = new EnvironmentSettings(contentSpace.EnvironmentSettings);
        }

        /// <summary>
        /// Last loading step. On non-master clients the volume is zeroed before unmuting, so
        /// environment audio stays silent until the master's settings arrive through
        /// OnOtherPlayerChangedEnvironmentSettings.
        /// </summary>
        private void OnSpaceCompletelyLoaded()
        {
            //only the master client can set the environment settings initially
            if (!PhotonNetwork.IsMasterClient)
                _environmentSettings.EnvironmentAudioVolume = 0;

            MuteLocalWhileLoading(false);
            SetupMultiplayerAudioSync();
        }

        private void OnContentSpaceDeactivated()
        {
            Reset();
        }

        /// <summary>
        /// Called from Awake and on content-space deactivation. It returns to defaults, notifies
        /// listeners, destroys the sync object, and forgets the sources and any pending request.
        /// </summary>
        private void Reset()
        {
            _environmentSettings = EnvironmentSettings.DefaultEnvironmentSettings;
            OnSettingsChanged?.Invoke(_environmentSettings);

            if (_environmentSettingsNetworkSync != null)
            {
                Destroy(_environmentSettingsNetworkSync.gameObject);
                _environmentSettingsNetworkSync = null;
            }

            _audioSourceStates.Clear();
            _settingsRequestPending = false;
        }

        /// <summary>
        /// Rebuilds from scratch, so a second environment load does not keep entries from the
        /// previous one.
        /// </summary>
        private void FindAllAudioSources()
        {
            _audioSourceStates.Clear();
            foreach (AudioSource audioSource in GetAudioSourcesInEnvironment())
            {
                _audioSourceStates.Add(new AudioSourceState { AudioSource = audioSource, OriginalVolume = audioSource.volume });
            }
        }

        /// <summary>
        /// The master creates the shared room object. Other clients request settings now if their
        /// sync object exists, otherwise they set the pending flag for OnNetworkSyncInstantiated.
        /// </summary>
        private void SetupMultiplayerAudioSync()
        {
            if (!PhotonNetwork.IsMasterClient)
            {
                if (_environmentSettingsNetworkSync != null)
                    _environmentSettingsNetworkSync.RequestSettings();
                else
                    _settingsRequestPending = true;
                return;
            }
            
            _environmentSettingsNetworkSync = PhotonNetwork.InstantiateRoomObject(_environmentSettingsNetworkSyncPrefab.name, Vector3.zero, Quaternion.identity).GetComponent<EnvironmentSettingsNetworkSync>();
        }
        
        /// <summary>
        /// Called by the sync object's RPC. It applies both falloff values to the session state and
        /// the volume and mute to the sources, but sends nothing back to the network.
        /// </summary>
        public void OnOtherPlayerChangedEnvironmentSettings(EnvironmentSettings settings)
        {
            _environmentSettings = new EnvironmentSettings(settings);

            _sessionState?.SpatialFalloff.Set(_environmentSettings.SpatialFalloffDistance);
            _sessionState?.SpatialFalloffEnabled.Set(_environmentSettings.SpatialFalloffEnabled);

            SetVolumeOnAudioSources();
            OnSettingsChanged?.Invoke(_environmentSettings);
        }

        /// <summary>
        /// Each setter recomputes its AudioSource.volume, so the order of volume and mute does not
        /// change the result.
        /// </summary>
        private void SetVolumeOnAudioSources()
        {
            foreach (AudioSourceState audioSourceState in _audioSourceStates)
            {
                audioSourceState.Volume = _environmentSettings.EnvironmentAudioVolume;
                audioSourceState.Muted = _environmentSettings.EnvironmentAudioMuted;
            }
        }

        /// <summary>
        /// Writes the mute flag into the settings without sending them. Listeners are notified
        /// before the sources change.
        /// </summary>
        private void MuteLocalWhileLoading(bool loading)
        {
            _environmentSettings.EnvironmentAudioMuted = loading;
            OnSettingsChanged?.Invoke(_environmentSettings);
            SetVolumeOnAudioSources();
        }

        /// <summary>
        /// True once an environment load has found at least one source; false again after Reset.
        /// </summary>
        public bool HasAudioSources()
        {
            return _audioSourceStates.Count > 0;
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive skips sources on inactive objects, so
        /// those are never recorded or muted.
        /// </summary>
        private List<AudioSource> GetAudioSourcesInEnvironment()
        {
            List<AudioSource> allAudioSources = new List<AudioSource>();
            foreach (GameObject environment in ContentSpaceManager.Instance.GetEnvironmentRootObjects())
            {
                allAudioSources.AddRange(environment.GetComponentsInChildren<AudioSource>());
            }

            return allAudioSources;
        }

        /// <summary>
        /// Each client's sync object calls this from OnPhotonInstantiate. The master already holds
        /// the reference from InstantiateRoomObject, so only other clients store it here and send
        /// any deferred request.
        /// </summary>
        public void OnNetworkSyncInstantiated(EnvironmentSettingsNetworkSync environmentSettingsNetworkSync)
        {
            if (PhotonNetwork.IsMasterClient)
                return;

            _environmentSettingsNetworkSync = environmentSettingsNetworkSync;

            if (_settingsRequestPending)
            {
                _settingsRequestPending = false;
                _environmentSettingsNetworkSync.RequestSettings();
            }
        }

        /// <summary>
        /// Per-source state. The master volume starts at 1 and unmuted, so the source keeps its
        /// original volume until a setter runs.
        /// </summary>
        private class AudioSourceState
        {
            public AudioSource AudioSource { get; set; }

            public float OriginalVolume { get; set; }

            private float _masterVolume = 1.0f;

            private bool _muted;

            public float Volume
            {
                set
                {
                    _masterVolume = value;
                    UpdateVolume();
                }
            }

            public bool Muted
            {
                set
                {
                    _muted = value;
                    UpdateVolume();
                }
            }

            /// <summary>
            /// Example: with OriginalVolume 0.8 and master 0.5, the rounded value is 50, giving
            /// volume 0.4. With master 0.004 the rounded value is 0, so the volume is 0 instead of
            /// 0.0032. Muted always gives 0.
            /// </summary>
            private void UpdateVolume()
            {
                float roundedMasterVolume = Mathf.Round(_masterVolume * 100);
                AudioSource.volume = _muted || roundedMasterVolume <= 0 ? 0 : _masterVolume * OriginalVolume;
            }
        }
    }
}
