using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Avalonia.Controls.Platform
{
    /// <summary>
    /// Events helper class for the ITopLevelNativeMenuExporter type
    /// </summary>
    public class RxITopLevelNativeMenuExporterEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly ITopLevelNativeMenuExporter _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxITopLevelNativeMenuExporterEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxITopLevelNativeMenuExporterEvents(ITopLevelNativeMenuExporter data)
        {
            // The wrapper depends only on the interface, so any native menu exporter
            // implementation can be wrapped.
            _data = data;
        }


        /// <summary>
        /// Gets the event OnIsNativeMenuExportedChanged as an observable
        /// </summary>
        /// <returns>An observable OnIsNativeMenuExportedChanged</returns>
        public IObservable<EventArgs> OnIsNativeMenuExportedChanged => Observable.FromEvent<EventHandler, EventArgs>(
            eventHandler =>
            {
                // Only the args are forwarded, so subscribers must read the exporter's own state
                // to learn the new exported value.
                return delegate(object sender, EventArgs e) { eventHandler(e); };
            },
            x => _data.OnIsNativeMenuExportedChanged += x,
            x => _data.OnIsNativeMenuExportedChanged -= x);
    }
}
