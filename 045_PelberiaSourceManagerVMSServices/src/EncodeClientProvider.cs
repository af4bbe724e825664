/*
 * Puts the static VidSdkEncoder calls behind IEncodeClientProvider so callers depend on an
 * interface, and holds the encoding variant names that the capture code shares.
 */
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.Vid.Sdk.Service.Concat;

namespace Pelberia.SourceManager.VMS.Services;

public static class EncodingConstants
{
    /// <summary>
    /// Both fields hold the same variant value, so changing one leaves the other as it is.
    /// </summary>
    public static readonly string CaptureEncodingVariant = Variants.SmBasketballCapture;
    public static readonly string ImportEncodingVariant = Variants.SmBasketballCapture;
}

public class EncodeClientProvider : IEncodeClientProvider
{
    public EncodeProcessMonitor EncodeMp4(string pathToMp4, string assetId, string outputFolder, bool isTransmux = false, string? logLevel = null,
        string? title = null, int? throtMachine = null, int? throtProcess = null, bool? videoOnly = null, string? variant = null, bool vmp4IndexCreate = true)
    {
        // Every argument reaches the encoder unchanged except the title, which first passes
        // through EscapeArgument; MuxCutHls treats its title the same way.
        return VidSdkEncoder.EncodeMp4(pathToMp4, assetId, outputFolder, isTransmux, logLevel, title.EscapeArgument(), throtMachine, throtProcess, videoOnly, variant, vmp4IndexCreate);
    }

    public (CutProcessMonitor, Func<string>) MuxCutHls(string hlsFilePath, string outputMp4Path, int startMilliseconds,
        int endMilliseconds, string? logLevel = null, string? title = null)
    {
        return VidSdkEncoder.MuxCutHls(hlsFilePath, outputMp4Path, startMilliseconds, endMilliseconds, logLevel, title.EscapeArgument());
    }

    public IConcat CreateConcatter()
    {
        // Each call returns a new Concatter instance.
        return new Concatter();
    }
}
