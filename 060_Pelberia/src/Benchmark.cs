/*
 * Times an action, or an awaited asynchronous task, with a Stopwatch and returns the elapsed time;
 * a null action measures only the start and stop.
 */
using System.Diagnostics;

namespace Pelberia;

public class Benchmark
{
    public static async Task<TimeSpan> Measure(Func<Task> task)
    {
        var watch = new Stopwatch();
        watch.Start();
        await task();
        watch.Stop();
        return watch.Elapsed;
    }

    public static TimeSpan Measure(Action? action)
    {
        var watch = new Stopwatch();
        watch.Start();

        action?.Invoke();

        watch.Stop();
        return watch.Elapsed;
    }
}
