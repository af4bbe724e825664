using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Input;
using Avalonia.Styling;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the TemplatedControl type
    /// </summary>
    public class RxTemplatedControlEvents : RxControlEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly TemplatedControl _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxTemplatedControlEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxTemplatedControlEvents(TemplatedControl data) : base(data)
        {
            // Derived wrappers also keep their own typed field, so this one is used only for
            // TemplateApplied.
            _data = data;
        }


        /// <summary>
        /// Gets the event TemplateApplied as an observable
        /// </summary>
        /// <returns>An observable TemplateApplied</returns>
        public IObservable<TemplateAppliedEventArgs> TemplateApplied => Observable.FromEvent<EventHandler<TemplateAppliedEventArgs>, TemplateAppliedEventArgs>(
            eventHandler =>
            {
                // Attaching happens at subscribe time, so subscribing after the template has been
                // applied misses that raise.
                return delegate(object sender, TemplateAppliedEventArgs e) { eventHandler(e); };
            },
            x => _data.TemplateApplied += x,
            x => _data.TemplateApplied -= x);
    }
}
