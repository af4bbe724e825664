/*
 * Contract for encode operations: start an MP4 encode into an output folder and return its process
 * monitor; cut a millisecond range from an HLS file into an MP4 and return the monitor with a
 * function that fetches logs; or create a concatenator.
 */
using System;
using Pelberia.Asset.EncodeClient;
using Pelberia.Vid.Sdk.Service;

namespace Pelberia.SourceManager.VMS.Services;

public interface IEncodeClientProvider
{
    EncodeProcessMonitor EncodeMp4(
        string pathToMp4,
        string assetId,
        string outputFolder,
        bool isTransmux = false,
        string? logLevel = null,
        string? title = null,
        int? throtMachine = null,
        int? throtProcess = null,
        bool? videoOnly = null,
        string? variant = null,
        bool vmp4IndexCreate = true);

    (CutProcessMonitor monitor, Func<string> getLogs) MuxCutHls(string hlsFilePath, string outputMp4Path,
        int startMilliseconds, int endMilliseconds, string? logLevel = null, string? title = null);
    
    Vid.Sdk.Service.Concat.IConcat CreateConcatter();
}
