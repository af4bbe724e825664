using OpenTelemetry.Trace;
using OpenTelemetry.Metrics;
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Disposables;
using Avalonia;
using OpenTelemetry;
using Serilog;
using Serilog.Events;
using TelvaRia.App;
using TelvaRia.Core.Logging;
using Pelberia.Client.Telemetry;

namespace TelvaRia.AppRuntime
{
    /// <summary>
    /// The program's logging and telemetry: Serilog to the console and to daily files in the user's
    /// application data folder; the telemetry client started with the app's meter and activity
    /// source.
    /// </summary>
    public static class AppBuilderLoggingExtensions
    {
        private const string TelemetryName = "TelvaRia";

        public static AppBuilder SetupLogging(this AppBuilder builder)
        {
            var logsFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelvaRia", "Logs");

            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .Enrich.WithProperty("Application", TelemetryName)
                .Enrich.WithProperty("Version", AppVersion.Current.VersionString)
                .Enrich.WithProperty("SessionId", Guid.NewGuid())
                .Enrich.FromLogContext()
                .Filter.With<ExceptionsThresholdFilter>()
                .WriteTo.Console(LogEventLevel.Information)
                .WriteTo.File(Path.Combine(logsFolder, "log-.txt"),
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 31,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}")
                .CreateLogger();

            Log.Information("{Application} {Version} starting", TelemetryName, AppVersion.Current.VersionString);

            return builder;
        }

        /// <summary>
        /// The meter and the activity source get providers; with no exporter configured here the
        /// measurements stay in the process.
        /// </summary>
        public static AppBuilder SetupTelemetry(this AppBuilder builder)
        {
            var meterProvider = Sdk.CreateMeterProviderBuilder().AddMeter(TelemetryName).Build();
            var tracerProvider = Sdk.CreateTracerProviderBuilder().AddSource(TelemetryName).Build();

            OpenTelemetryClient.Instance.InitAndStart(
                meterProvider,
                tracerProvider,
                Disposable.Empty,
                null!,
                "app.start",
                TelemetryName,
                AppVersion.Current.VersionString,
                ActivityKind.Client);

            return builder;
        }
    }
}
