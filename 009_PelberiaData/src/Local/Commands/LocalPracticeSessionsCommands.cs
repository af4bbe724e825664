/*
 * Offline version of the practice session commands: both operations throw
 * NotSupportedInOfflineModeException at once, so neither can be done in offline mode.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Commands;

public class LocalPracticeSessionsCommands : IDataPracticeSessionsCommands
{
    /// <summary>
    /// Keeps no store from the factory, since neither method touches local data.
    /// </summary>
    public LocalPracticeSessionsCommands(
        IPermanentStoreFactory permanentStoreFactory)
    {
    }
    public Task Create(CreatePracticeSessionRequest practiceSessionRequest)
    {
        throw new NotSupportedInOfflineModeException("Can't create practice session while offline", nameof(Create));
    }
    public Task<bool> DeleteByEdit(string editId)
    {
        throw new NotSupportedInOfflineModeException("Can't delete practice session while offline", nameof(DeleteByEdit));
    }
}
