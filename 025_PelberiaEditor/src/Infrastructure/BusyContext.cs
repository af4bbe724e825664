/*
 * Times one background operation and tells the application about it. The constructor starts a
 * stopwatch and publishes a busy ApplicationIsBusyEvent. SubTask calls time each wrapped step
 * against that same clock. Dispose stops the clock, publishes not-busy, passes the context to the
 * end callback and logs a summary. Error has to be set before Dispose for the not-busy event to
 * carry ForceNotBusy.
 */
namespace Pelberia.Editor.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    using Pelberia.Editor.Model.Events;
    using Pelberia.Editor.Infrastructure.Events;

    public class BusyContext : IDisposable
    {
        /// <summary>
        /// SubTask adds an entry here only after its step completes, so a step that throws leaves
        /// no record.
        /// </summary>
        internal readonly ICollection<BgrOperationStats> Actions = new List<BgrOperationStats>();

        /// <summary>
        /// Reads the shared stopwatch; once Dispose stops it, the value stays fixed at the total
        /// run time that the log reports.
        /// </summary>
        internal long Elapsed => this._watch?.ElapsedMilliseconds ?? 0;

        internal string Description { get; }

        internal Exception Error { get; set; }

        private readonly IEventManager _eventManager;

        private Stopwatch _watch;

        private readonly Action<BusyContext> _onEnd;

        public BusyContext(IEventManager eventManager, string description, Action<BusyContext> onEnd)
        {
            this.Description = description;
            this._eventManager = eventManager;
            this._onEnd = onEnd;
            this._watch = Stopwatch.StartNew();
            this._eventManager.GetEvent<ApplicationIsBusyEvent>().Publish(new ApplicationIsBusyEventArgs(true));
        }

        public void SubTask(Action action, string description = null)
        {
            // Start and end are both read from the context's stopwatch. For example, a step
            // entered at 120 ms and left at 450 ms gets a Duration of 330 ms.
            var stats = new BgrOperationStats(this._watch.ElapsedMilliseconds, description);
            action();
            stats.Stop(this._watch.ElapsedMilliseconds);
            this.Actions.Add(stats);
        }

        public async Task SubTask(Func<Task> action, string description = null)
        {
            var stats = new BgrOperationStats(this._watch.ElapsedMilliseconds, description);
            await action();
            stats.Stop(this._watch.ElapsedMilliseconds);
            this.Actions.Add(stats);
        }

        public void Dispose()
        {
            this._watch.Stop();
            this._eventManager.GetEvent<ApplicationIsBusyEvent>().Publish(new ApplicationIsBusyEventArgs(false) { ForceNotBusy = Error != null });

            // Must execute it after because it reacts to busy Event and would trigger loading indefinitely otherwise 
            this._onEnd(this);

            var actionsString = string.Empty;
            if (this.Actions.Any())
            {
                actionsString = "with " + string.Join(" ", this.Actions.Select(a => $"'{a.Description}':{a.Duration}ms"));
            }

            Serilog.Log.Information("Background Operation '{Description}' ran for {Elapsed}ms {ActionsReport}", this.Description, this.Elapsed, actionsString);
        }

        internal class BgrOperationStats
        {
            internal string Description { get; }

            internal long Duration { get; private set; }

            private long _startedAt;

            public BgrOperationStats(long startedAt, string description)
            {
                this.Description = description;
                this._startedAt = startedAt;
            }

            internal void Stop(long elapsedMilliseconds)
            {
                this.Duration = elapsedMilliseconds - this._startedAt;
            }
        }
    }
}
