using Modules.BackendConnection;
using Synergy.StateManager;

namespace Modules.SynergyXR_SynergyAppState.Scripts
{
    /// <summary>
    /// The workspace's meetings and whether the user should be told one is starting; published by
    /// MeetingsManager, its CallbackHandler.
    /// </summary>
    public class MeetingsStateHolder : StateHolder<MeetingsStateHolder>
    {
        public interface ICallbackHandler
        {
            void FetchMeetings();
            void EvaluateWhetherToNotifyUser(SynergyMeeting[] meetings);
            MeetingState GetCurrentMeetingState(SynergyMeeting meeting);
        }

        public ICallbackHandler CallbackHandler;

        public StateField<SynergyMeeting[]> Meetings = new StateField<SynergyMeeting[]>(new SynergyMeeting[0]);
        public StateField<bool> ShouldNotifyUser = new StateField<bool>(false);
        /// <summary>
        /// Minutes before its start from which a meeting counts as about to start.
        /// </summary>
        public StateField<int> MeetingStartThreshold = new StateField<int>(15);
    }
}
