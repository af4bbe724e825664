/*
 * Contract for a cutter: options, a cut run, a single-image grab, stop, kill, and the events
 * raised while the tool runs.
 */
using System.Threading.Tasks;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Cut;

namespace Pelberia.Vid.Sdk.Service.Cut
{
    public interface ICutter
    {
        Options Options { get; set; }
        Task<Result> Start();
        Task<Result> Image();
        Task<Result> Stop();
        Task<Result> Kill();

        event EventCompletedHandler? Completed;
        event EventTracedHandler? Traced;
        event EventErroredHandler? Errored;
        event EventFileCreatedHandler? FileCreated;
    }
}
