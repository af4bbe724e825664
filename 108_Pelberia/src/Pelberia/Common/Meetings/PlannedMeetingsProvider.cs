/*
 * Lists meetings like ActiveMeetingsProvider but always passes the time-window check, so upcoming
 * meetings are shown well before their start threshold.
 */
using Modules.BackendConnection;
using UnityEngine;

namespace Pelberia.Common.Meetings
{
    public class PlannedMeetingsProvider : ActiveMeetingsProvider
    {
        public PlannedMeetingsProvider(RectTransform meetingPrefab, Sprite fallbackSprite) : base(meetingPrefab, fallbackSprite)
        {
        }

        protected override bool ShouldDisplayMeeting(SynergyMeeting meeting)
        {
            return true;
        }
    }
}
