/*
 * Shows a duration that updates whenever the timing source changes.
 */
using System.Reactive.Disposables;
using Pelberia.Client.Skia.Layout;
using System;
using System.Reactive.Linq;
using ReactiveUI;
using System.Globalization;
using Pelberia.Client.Skia.Extensions;

namespace Pelberia.Client.Controls.Timeline.Views;

internal class DurationLabel : Label
{
    public DurationLabel(TimingViewModel dataContext)
    {
        dataContext.WhenAnyValue(vm => vm.RawTotalDurationNoBuffer).Subscribe(OnDurationChanged).DisposeWith(Disposables);
    }

    private void OnDurationChanged(double ms)
    {
        // NaN, infinite or out-of-range values keep the previous text.
        if (!double.IsNaN(ms) && !double.IsInfinity(ms) && ms > TimeSpan.MinValue.TotalMilliseconds && ms < TimeSpan.MaxValue.TotalMilliseconds)
        {
            // Rounds to 100 ms, halves away from zero, and prints tenths after the culture's
            // decimal separator: 1250 ms gives 12.5, then 13, then 00:00:01.3 with a point.
            Text = TimeSpan.FromMilliseconds(Math.Round(ms / 100.0,MidpointRounding.AwayFromZero)*100).ToString(@"hh\:mm\:ss\" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "f");
        }
    }
}
