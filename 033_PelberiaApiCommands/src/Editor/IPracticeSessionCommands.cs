/*
 * Adds request-based creation and lookup by edit id to the read-write commands for
 * PracticeSession.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface IPracticeSessionCommands : IReadWriteCommands<PracticeSession>
    {
        /// <summary>
        /// Takes a CreatePracticeSessionRequest rather than a PracticeSession and returns a string.
        /// </summary>
        Task<Response<string>> Create(CreatePracticeSessionRequest request, CancellationToken cancellationToken = default);
        Task<Response<PracticeSession>> GetByEditId(string editId, CancellationToken cancellationToken = default);
    }
}
