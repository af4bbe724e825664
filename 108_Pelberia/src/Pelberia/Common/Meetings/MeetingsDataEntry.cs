/*
 * Holds one meeting, its live participant count and its space file for a browser entry; Init
 * stores the meeting and count after base sizing, and FileInfo is assigned separately after Init.
 */
using Modules.BackendConnection;
using UnityEngine;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;

namespace Pelberia.Common.Meetings
{
    public class MeetingsDataEntry : BaseDataEntry
    {
        private SynergyMeeting _meetingEntry;

        private int _liveParticipants;

        public BackendFileInfo FileInfo;

        public SynergyMeeting MeetingEntry => _meetingEntry;

        public int LiveParticipants => _liveParticipants;

        public virtual void Init(SynergyMeeting meetingEntry, int liveParticipants, Vector2 size)
        {
            base.Init(size);
            _meetingEntry = meetingEntry;
            _liveParticipants = liveParticipants;
        }
    }
}
