using System.Threading;

namespace Pelberia.Asset.UploadService.Client.Internal.Utils;

/// <summary>
/// A non-blocking lock: TryLock takes it only when it is free, so a caller that loses skips the
/// step instead of waiting.
/// </summary>
internal sealed class SlimLock
{
    private int _locked;

    public SlimLock(bool locked)
    {
        _locked = locked ? 1 : 0;
    }

    public bool TryLock() => Interlocked.CompareExchange(ref _locked, 1, 0) == 0;

    public void Unlock() => Interlocked.Exchange(ref _locked, 0);
}
