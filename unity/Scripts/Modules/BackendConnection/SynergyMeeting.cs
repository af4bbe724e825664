using System;

namespace Modules.BackendConnection
{
    /// <summary>
    /// A meeting booked in a workspace's space, as the backend lists it.
    /// </summary>
    public class SynergyMeeting
    {
        public string id;
        public string title;
        public string meetingType;
        public string bookedBy;
        public string workspace;
        public string spaceId;
        public DateTime startTimeUtc;
        public DateTime endTimeUtc;
        public SynergyMeetingParticipant[] participants = Array.Empty<SynergyMeetingParticipant>();
    }
}
