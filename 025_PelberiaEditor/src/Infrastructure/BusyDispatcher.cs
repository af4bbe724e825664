/*
 * Tracks nested busy operations as a stack of BusyContext objects and exposes the newest
 * operation's state as bindable properties. BeginInternal pushes a context and gives it
 * EndInternal as its end callback, so disposing the context pops it again. Run wraps that pair
 * around an awaited action and records any exception on the context before disposing it. When the
 * last context ends, the busy flags reset and a not-busy event is published; otherwise Status
 * falls back to the most recently begun context that is still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure
{
    public class BusyDispatcher : ReactiveObject
    {
        public string Status
        {
            get => this._status;
            private set => this.RaiseAndSetIfChanged(ref this._status, value);
        }

        public bool IsBusy
        {
            get => this._isBusy;
            private set => this.RaiseOnUIAndSetIfChanged(ref this._isBusy, value);
        }

        public int DelayStart
        {
            get => this._delayStart;
            private set => this.RaiseOnUIAndSetIfChanged(ref this._delayStart, value);
        }

        public bool IsAnimationVisible
        {
            get => this._isAnimationVisible;
            private set => this.RaiseOnUIAndSetIfChanged(ref this._isAnimationVisible, value);
        }

        private readonly IEventManager _eventManager;
        private readonly IDispatcher _dispatcher;
        private List<BusyContext> _contexts = new List<BusyContext>();
        private string _status;
        private bool _isBusy;
        private int _delayStart;
        private bool _isAnimationVisible;

        public BusyDispatcher(IEventManager events, IDispatcher dispatcher)
        {
            _eventManager = events;
        }

        public BusyContext Begin(string description = null)
        {
            return this.BeginInternal(description);
        }

        public async Task Run(Func<BusyContext, Task> action, string description = null, bool isAnimationVisible = true, int delayStart = 0)
        {
            BusyContext context = null;
            try
            {
                context = this.BeginInternal(description, isAnimationVisible, delayStart);
                await action(context);
            }
            catch (Exception e)
            {
                // Setting Error before the finally block runs makes the context's Dispose publish
                // not-busy with ForceNotBusy; the exception is then rethrown unchanged.
                context.Error = e;
                throw;
            }
            finally
            {
                context?.Dispose();
            }
        }

        public void End(BusyContext context)
        {
            this.EndInternal(context);
        }

        public void End(Action action, BusyContext context)
        {
            try
            {
                action();
            }
            finally
            {
                this.EndInternal(context);
            }
        }

        public async Task End(Func<Task> action, BusyContext context)
        {
            try
            {
                await action();
            }
            finally
            {
                this.EndInternal(context);
            }
        }

        private BusyContext BeginInternal(string description = null, bool isAnimationVisible = true, int delayStart = 0)
        {
            // Each begin overwrites these shared values, so the newest operation's delay, status
            // and animation flag apply while it is open.
            this.DelayStart = delayStart;
            this.IsBusy = true;
            this.Status = description;
            this.IsAnimationVisible = isAnimationVisible;
            var newContext = new BusyContext(_eventManager, description, this.EndInternal);
            this._contexts.Add(newContext);
            return newContext;
        }

        private void EndInternal(BusyContext context)
        {
            // Removing a context that is no longer in the list changes nothing, but the rest of
            // the method still runs. For example, with 'Load' then 'Save' open, ending 'Save'
            // restores Status to 'Load'. Ending 'Load' then empties the list and resets
            // everything.
            this._contexts.Remove(context);
            var topContext = this._contexts.LastOrDefault();
            if (topContext == null)
            {
                this.Status = null;
                this.IsBusy = false;
                this.IsAnimationVisible = false;
                this._eventManager.GetEvent<ApplicationIsBusyEvent>().Publish(new ApplicationIsBusyEventArgs(false));
            }
            else
            {
                this.Status = topContext.Description;
            }
        }
    }
}
