using System;
using Photon.Voice.Unity;
using UnityEngine;

namespace BelvoTo.VRVoiceConnector
{
    /// <summary>
    /// The local user's voice in a session: whether the microphone is sent, switched by the user
    /// or by another user's mute request; the toggles follow the change.
    /// </summary>
    public class PlayerAudio : MonoBehaviour
    {
        private static bool _voiceEnabled = true;

        [SerializeField] private Recorder _recorder;

        public static event Action<bool> OnMicToggleEvent;

        public static bool GetIsVoiceEnabled()
        {
            return _voiceEnabled;
        }

        public static void SetVoiceEnabled(bool enabled)
        {
            if (_voiceEnabled == enabled)
            {
                return;
            }
            _voiceEnabled = enabled;
            foreach (var audio in FindObjectsOfType<PlayerAudio>())
            {
                if (audio._recorder != null)
                {
                    audio._recorder.enabled = enabled;
                }
            }
            OnMicToggleEvent?.Invoke(enabled);
        }

        public void ToggleMic()
        {
            SetVoiceEnabled(!_voiceEnabled);
        }
    }
}
