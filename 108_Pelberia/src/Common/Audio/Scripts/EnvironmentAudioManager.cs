/*
 * Scales every AudioSource found under the loaded environment's root objects by one shared level
 * and mute flag, and keeps that level in step across a Photon room. When an environment loads,
 * each source is recorded with its authored volume and muted. When loading finishes, the master
 * client creates a room-wide sync object. Other clients zero their level, look up that object
 * (waiting a frame at a time if needed) and ask the master for its level. Local changes through
 * Volume and Muted go out through the sync object. Remote changes come back through
 * OnOtherPlayerChangedVolume, which also raises OnVolumeChanged for the UI, and deactivating the
 * content space restores defaults and drops all recorded sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Setup.Scripts;
using Photon.Pun;
using UnityEngine;
using BelvoTo.ContentSystem;
using Pelberia.Common.Setup;
using BelvoTo.Utilities;

namespace Common.Audio.Scripts
{
    public class EnvironmentAudioManager : MonoSingleton<EnvironmentAudioManager>
    {
        /// <summary>
        /// Pairs one AudioSource with the volume it had when it was found, so the shared level
        /// multiplies that authored value instead of replacing it, and repeated updates never
        /// compound.
        /// </summary>
        private class AudioSourceState
        {
            private float _masterVolume = 1f;
            private bool _muted = false;

            public AudioSource AudioSource { get; set; }

            public float OriginalVolume { get; set; }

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

            private void UpdateVolume()
            {
                float volume = Mathf.Round(_masterVolume * 100f);
                // The level is rounded to whole percent only to decide silence: 0.004 rounds to 0
                // and gives volume 0, while a level of 0.3 on an original 0.5 gives 0.15, because
                // the unrounded level is what gets applied.
                AudioSource.volume = (_muted || volume <= 0 ? 0f : _masterVolume) * OriginalVolume;
            }
        }

        /// <summary>
        /// Raised only from OnOtherPlayerChangedVolume, with the new level and mute flag; the local
        /// Volume and Muted setters do not raise it.
        /// </summary>
        public event Action<float, bool> OnVolumeChanged;

        [SerializeField] private float _defaultVolume = 0.8f;
        [SerializeField] private EnvironmentAudioNetworkSync _environmentAudioNetworkSyncPrefab;

        /// <summary>
        /// Set to _defaultVolume on every Reset; this initializer only covers the time before the
        /// first one.
        /// </summary>
        private float _volume = 0.8f;
        private bool _muted;

        /// <summary>
        /// One entry per source in the current environment; emptied by Reset, so between
        /// environments the setters have nothing to apply to.
        /// </summary>
        private readonly List<AudioSourceState> _audioSourceStates = new List<AudioSourceState>();
        private EnvironmentAudioNetworkSync _environmentAudioNetworkSync;
        private Coroutine _waitForSyncCoroutine;

        public float Volume
        {
            get { return _volume; }
            // Applies locally first, then forwards to the sync object if there is one; before sync
            // is set up, a change stays on this client.
            set
            {
                _volume = value;
                SetVolumeOnAudioSources();

                if (_environmentAudioNetworkSync != null)
                {
                    _environmentAudioNetworkSync.SetVolume(_volume);
                }
            }
        }

        public bool Muted
        {
            get { return _muted; }
            // Mute changes are sent at once, while volume changes are sent by the sync object
            // after a short delay.
            set
            {
                _muted = value;
                SetVolumeOnAudioSources();

                if (_environmentAudioNetworkSync != null)
                {
                    _environmentAudioNetworkSync.SetMuted(_muted);
                }
            }
        }

        /// <summary>
        /// Relies on ContentSpaceManager and CommonSetupScript already existing by Start; OnDisable
        /// removes these same handlers.
        /// </summary>
        private void Start()
        {
            ContentSpaceManager.Instance.EnvironmentLoaded += OnEnvironmentLoaded;
            CommonSetupScript.StaticReference.ContentSystemLoaderBase.OnLoadingProcessComplete += OnSpaceCompletelyLoaded;
            ContentSpaceManager.Instance.OnContentSpaceDeactivatedEvent += OnContentSpaceDeactivated;
        }

        private void OnDisable()
        {
            // SafeInstance is checked so unsubscribing is skipped when no content space manager is
            // available.
            if (ContentSpaceManager.SafeInstance != null)
            {
                ContentSpaceManager.SafeInstance.EnvironmentLoaded -= OnEnvironmentLoaded;
                ContentSpaceManager.SafeInstance.OnContentSpaceDeactivatedEvent -= OnContentSpaceDeactivated;
            }

            CommonSetupScript.StaticReference.ContentSystemLoaderBase.OnLoadingProcessComplete -= OnSpaceCompletelyLoaded;
            // Only the reference is cleared here; the sync object itself is left in the scene.
            _environmentAudioNetworkSync = null;
        }

        private void OnEnvironmentLoaded()
        {
            // FindAllAudioSources resets first, so the previous environment's sources and sync
            // object are discarded; the new sources then stay muted until OnSpaceCompletelyLoaded.
            FindAllAudioSources();
            MuteLocalWhileLoading(true);
        }

        private void OnSpaceCompletelyLoaded()
        {
            // Non-master clients start at zero until the master's reply arrives through
            // OnOtherPlayerChangedVolume, so they do not play at their own level in the meantime.
            if (!PhotonNetwork.IsMasterClient)
            {
                _volume = 0f;
            }
            
            MuteLocalWhileLoading(false);
            SetupMultiplayerAudioSync();

            if (!PhotonNetwork.IsMasterClient)
            {
                if (_environmentAudioNetworkSync != null)
                {
                    _environmentAudioNetworkSync.RequestVolume();
                }
                else
                {
                    // The handle is kept so Reset can stop the wait if the space is deactivated
                    // first.
                    _waitForSyncCoroutine = StartCoroutine(WaitForSyncAndRequestVolume());
                }
            }
        }

        private IEnumerator WaitForSyncAndRequestVolume()
        {
            // Yields before each lookup, so it checks once per frame until the master's room
            // object exists on this client; there is no timeout.
            while (_environmentAudioNetworkSync == null)
            {
                yield return null;
                _environmentAudioNetworkSync = FindObjectOfType<EnvironmentAudioNetworkSync>();
            }

            _waitForSyncCoroutine = null;
            _environmentAudioNetworkSync.RequestVolume();
        }

        private void OnContentSpaceDeactivated()
        {
            Reset();
        }

        /// <summary>
        /// Restores defaults without pushing them to sources or the network; Destroy removes the
        /// sync object's GameObject on this client.
        /// </summary>
        private void Reset()
        {
            _volume = _defaultVolume;
            _muted = false;

            if (_waitForSyncCoroutine != null)
            {
                StopCoroutine(_waitForSyncCoroutine);
                _waitForSyncCoroutine = null;
            }

            if (_environmentAudioNetworkSync != null)
            {
                Destroy(_environmentAudioNetworkSync.gameObject);
                _environmentAudioNetworkSync = null;
            }

            _audioSourceStates.Clear();
        }

        private void FindAllAudioSources()
        {
            Reset();

            var audioSources = GetAudioSourcesInEnvironment();

            foreach (var audioSource in audioSources)
            {
                _audioSourceStates.Add(new AudioSourceState {AudioSource = audioSource, OriginalVolume = audioSource.volume});
            }
        }
        
        private void SetupMultiplayerAudioSync()
        {
            if (PhotonNetwork.IsMasterClient)
            {
                // Created as a room object so it belongs to the room rather than to this player;
                // Photon instantiates it by prefab name, so the prefab must be loadable under that
                // name.
                _environmentAudioNetworkSync = PhotonNetwork
                                               .InstantiateRoomObject(_environmentAudioNetworkSyncPrefab.name, Vector3.zero, Quaternion.identity)
                                               .GetComponent<EnvironmentAudioNetworkSync>();
            }
            else
            {
                // Other clients look up the master's instance; this is null if it has not arrived
                // yet, and the request below then waits until it appears.
                _environmentAudioNetworkSync = FindObjectOfType<EnvironmentAudioNetworkSync>();
            }
        }

        /// <summary>
        /// A null argument leaves that setting unchanged: a mute-only message carries a null
        /// volume, and a delayed volume message carries a null mute flag.
        /// </summary>
        public void OnOtherPlayerChangedVolume(float? volume, bool? muted)
        {
            if (volume != null)
            {
                _volume = volume.Value;   
            }

            if (muted != null)
            {
                _muted = muted.Value;
            }
            
            SetVolumeOnAudioSources();
            OnVolumeChanged?.Invoke(_volume, _muted);
        }
        
        /// <summary>
        /// Runs on the master when a client asks, and replies with both values to every other
        /// client, not only the one that asked.
        /// </summary>
        public void OnOtherPlayerRequestVolume()
        {
            if (_environmentAudioNetworkSync != null)
            {
                _environmentAudioNetworkSync.SendVolume(_volume, _muted);
            }
        }

        private void SetVolumeOnAudioSources()
        {
            foreach (var audioSourceState in _audioSourceStates)
            {
                audioSourceState.Volume = _volume;
                audioSourceState.Muted = _muted;
            }
        }

        private void MuteLocalWhileLoading(bool loading)
        {
            _muted = loading;
            SetVolumeOnAudioSources();
        }
        
        public bool HasAudioSources()
        {
            return _audioSourceStates.Count > 0;
        }

        /// <summary>
        /// Only sources on active objects are collected, since GetComponentsInChildren is called
        /// without includeInactive; each one found is logged.
        /// </summary>
        private List<AudioSource> GetAudioSourcesInEnvironment()
        {
            List<AudioSource> results = new List<AudioSource>();

            List<GameObject> spaceRoots = ContentSpaceManager.Instance.GetEnvironmentRootObjects();
            foreach (var spaceRoot in spaceRoots)
            {
                results.AddRange(spaceRoot.GetComponentsInChildren<AudioSource>());
            }
            
            foreach (var a in results)
            {
                Debug.Log($"[Audio] {a.gameObject.name}");
            }

            return results;
        }
    }
}
