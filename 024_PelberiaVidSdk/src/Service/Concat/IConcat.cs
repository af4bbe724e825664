/*
 * Contract for a concatenation runner: options, starting from Options or from a build description,
 * stop, kill, and the events raised while the tool runs.
 */
using System.Threading.Tasks;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Cut;

namespace Pelberia.Vid.Sdk.Service.Concat
{
    public interface IConcat
    {
        Options Options { get; set; }
        Task<Result> Start();
        Task<Result> Start(SingleMp4Build mp4Build, string outputPath, int targetWidth = 1280, int targetHeight = 720, bool videoOnly = false);
        Task<Result> Stop();
        Task<Result> Kill();

        event EventCompletedHandler? Completed;
        event EventTracedHandler? Traced;
        event EventProgressedHandler? Progressed;
        event EventErroredHandler? Errored;
        event EventFileCreatedHandler? FileCreated;
    }
}
