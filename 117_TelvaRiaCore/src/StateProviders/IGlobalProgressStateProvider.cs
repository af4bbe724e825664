/*
 * Exposes five progress state messages, each carrying a ProgressMessageBase: logging in, fetching
 * reports, generating a playlist, restoring reports and fetching multi-game data.
 */
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public interface IGlobalProgressStateProvider
{
    IStateMessage<ProgressMessageBase> IsLoggingIn { get; }
    IStateMessage<ProgressMessageBase> IsFetchingReports { get; }
    IStateMessage<ProgressMessageBase> IsGeneratingPlaylist { get; }
    IStateMessage<ProgressMessageBase> IsRestoringReports { get; }
    IStateMessage<ProgressMessageBase> IsFetchingMultigameData { get; }
}
