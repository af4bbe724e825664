namespace Modules.BackendConnection
{
    /// <summary>
    /// A user invited to a meeting.
    /// </summary>
    public class SynergyMeetingParticipant
    {
        public string email;
        public string name;
        public string userDisplayName;
    }
}
