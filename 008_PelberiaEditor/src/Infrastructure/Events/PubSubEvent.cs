/*
 * Publishes event payloads and, before the base event delivers them, writes the current call stack
 * into any payload that implements IStackTrace.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Serilog;

namespace Pelberia.Editor.Infrastructure.Events
{
	public class PubSubEvent<TPayload> : Event<TPayload>
	{
		private ILogger _logger;

		/// <summary>
		/// Created on first use and then reused.
		/// </summary>
		protected ILogger Logger => _logger ?? (_logger = Log.ForContext<IEventManager>());

		[SuppressMessage("Warning", "CA1822", Justification = "Not static since its gonna replaced later anyway")]
		public override void Publish(TPayload payload)
		{
			if (payload is IStackTrace stackTracable)
			{
				// The trace is taken here, so it includes Publish itself, and has no file or line
				// details.
				stackTracable.StackTrace = new StackTrace(false).ToString();
			}
			base.Publish(payload);
		}
	}
}
