using System;
using System.Runtime.InteropServices;

namespace Pelberia.Editor.App.Services;

/// <summary>
/// Asks Windows for a 1 ms system timer resolution while the editor runs, so the player's frame
/// timers fire on time (the default resolution is about 15.6 ms); the request is withdrawn on
/// dispose. Other systems already time finely, and nothing is asked there.
/// </summary>
public sealed class PlayerTimerGranularityManager : IDisposable
{
    private const uint PeriodMilliseconds = 1;
    private bool _isPeriodSet;

    public PlayerTimerGranularityManager()
    {
        if (OperatingSystem.IsWindows())
        {
            // TIMERR_NOERROR is 0.
            _isPeriodSet = timeBeginPeriod(PeriodMilliseconds) == 0;
        }
    }

    public void Dispose()
    {
        if (_isPeriodSet)
        {
            timeEndPeriod(PeriodMilliseconds);
            _isPeriodSet = false;
        }
    }

    [DllImport("winmm.dll")]
    private static extern uint timeBeginPeriod(uint uPeriod);

    [DllImport("winmm.dll")]
    private static extern uint timeEndPeriod(uint uPeriod);
}
