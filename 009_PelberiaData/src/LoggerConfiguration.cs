using Serilog;

namespace Pelberia.Data {

	/// <summary>
	/// This class holds the registered instance of Serilog.ILogger which can be set by the main client executable.
	/// </summary>
	public static class LoggerConfiguration {

		/// <summary>
		/// Stays null until SetupLogger runs, so readers must handle a missing logger.
		/// </summary>
		internal static ILogger? LoggerInstance { get; private set; }

		/// <summary>
		/// A later call replaces any logger set earlier.
		/// </summary>
		public static void SetupLogger(ILogger logger) {
			LoggerInstance = logger;
		}

	}

}
