using Serilog;

namespace Pelberia.Infrastructure.Logger.Serilog
{
    /// <summary>
    /// The shared logging layer's logger: the host hands it the logger it configured, and the
    /// library code (the Log* extensions) writes through Serilog's static logger, set to the same.
    /// </summary>
    public static class SynergySerilogLogger
    {
        public static ILogger Logger { get; private set; } = global::Serilog.Log.Logger;

        public static void Initialize(ILogger logger)
        {
            Logger = logger;
            global::Serilog.Log.Logger = logger;
        }
    }
}
