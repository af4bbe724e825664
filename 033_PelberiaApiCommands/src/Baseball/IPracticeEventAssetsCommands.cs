/*
 * Contract that looks up asset id strings for practice sessions under a Source, either for one
 * session or for many.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPracticeEventAssetsCommands
    {
        Task<List<string>> GetAssetIds(string practiceSessionId, Source source, CancellationToken cancellationToken = default);

        /// <summary>
        /// Only the multi-session overload has the asLogged flag, which defaults to false.
        /// </summary>
        Task<List<string>> GetAssetIds(IEnumerable<string> practiceSessionIds, Source source, bool asLogged = false, CancellationToken cancellationToken = default);
    }
}
