/*
 * Builds a practice session creation request from an edit, its publish data and its clips.
 */
using Pelberia.Data;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface ITeamSitePublishAdapter
    {
        CreatePracticeSessionRequest CreatePracticeSession(CustomerEditState edit, PublishPracticeSessionData practiceSessionData, IEnumerable<CustomerClipState> clips);
    }
}
