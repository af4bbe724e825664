/*
 * Serializable data holder with public fields that describe one participant's identity, voice and
 * microphone state, distance and permission. It has no behavior of its own.
 */
using Photon.Realtime;
using UnityEngine;
using Photon.Voice.PUN;
using Photon.Voice.Unity;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.Multiplayer;
using Player = Photon.Realtime.Player;

namespace BelvoTo.Synergy.Shared.UI
{
    [System.Serializable]
    public class ParticipantInfo
    {
        public Recorder VoiceRecorder;
        public int ActorNumber;
        public string DisplayName;
        public string Email;
        public bool MicOn;
        public bool MicOnDefined;
        public float MicLevel;
        public float DistanceInMeters;
        public UserPermission UserPermission;
    }
}
