/*
 * Reads every practice session, or the one found by a given edit id.
 */
using LanvaLix.Editor;

namespace Pelberia.Data.Queries;

public interface IDataPracticeSessionsProvider
{
  Task<IEnumerable<PracticeSession>> GetAll(CancellationToken cancellation = default);
  Task<PracticeSession> GetByEditId(string editId, CancellationToken cancellation = default);
}
