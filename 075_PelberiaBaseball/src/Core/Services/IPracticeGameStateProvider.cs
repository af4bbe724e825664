/*
 * Practice-session state that extends the common game state provider. It adds a video-opening
 * message, a payload-free clear signal and a settable flag.
 */
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

public interface IPracticeGameStateProvider : ICommonGameStateProvider<PracticeSession>
{
    IStateMessage<PracticeSession> OpenAndPlayVideos { get; }
    IStateMessage ClearGameContext { get; }
    bool IsOpeningVideoFromSessionList { get; set; }
}
