/*
 * Declares one batch create for analysed baseball events, returning a sequence of strings inside
 * the response.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.VideoAnalysis;

namespace Pelberia.Api.Commands.VideoAnalysis
{
    public interface IVideoAnalysisEventsCommands
    {
        Task<Response<IEnumerable<string>>> Create(IEnumerable<AnalysedBaseballEvent> items, CancellationToken cancellationToken = default(CancellationToken));
    }
}
