/*
 * Relays player host grids to subscribers: each SetPlayerHost call pushes the grid through a plain
 * Rx subject, so only subscribers already attached to ActivePlayerHost receive it, and Dispose
 * completes nothing but ends the subject.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Services
{
    public class PlayerHostService : IPlayerHostService, IDisposable
    {
        private readonly Subject<Grid> _host = new Subject<Grid>();
        public IObservable<Grid> ActivePlayerHost => _host.AsObservable();

        public void SetPlayerHost(Grid layout)
        {
            _host.OnNext(layout);
        }

        public void Dispose()
        {
            _host?.Dispose();
        }
    }
}
