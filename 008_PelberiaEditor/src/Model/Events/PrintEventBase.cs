using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events
{
    /// <summary>
    /// Eventbase used by all print edition events.
    /// This type is abstract and will not be registered in the event aggregator.
    /// </summary>
    public abstract class PrintEventBase : PubSubEvent<PrintEditEventArgs>
    {
        /// <summary>
        /// Protected so only derived print events can construct it; subclasses inherit the
        /// PrintEditEventArgs payload.
        /// </summary>
        protected PrintEventBase()
        {
        }
    }
}
