/*
 * Declares an indexer service configured through Options, started by Start or
 * StartReindexToSingleFile, ended by Stop or Kill, and reporting completion, traces, errors and
 * created files through events.
 */
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Vmp4;
using System.Threading.Tasks;

namespace Pelberia.Vid.Sdk.Service.Vmp4
{
    public interface IVmp4Indexer
    {
        Options Options { get; set; }
        Task<Result> Start();
        Task<Result> StartReindexToSingleFile();
        Task<Result> Stop();
        Task<Result> Kill();

        event EventCompletedHandler Completed;
        event EventTracedHandler Traced;
        event EventErroredHandler Errored;
        event EventFileCreatedHandler FileCreated;
    }
}
