/*
 * Tracks row hover on a timeline and copies it to each matrix incident in the row, and builds
 * matrix-style views for the row's incidents.
 */
using ReactiveUI;

using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Layout;

using System;
using System.Reactive.Disposables;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace Pelberia.Client.Controls.Timeline
{
    internal class MatrixRowView : HoverableRowView
    {
        public MatrixRowView(BaseTimelineViewModel context, RowViewModel dataContext, INativeHost host)
          : base(context, dataContext, host)
        {
            // WhenAnyValue also emits the current hover value on subscribe, so incidents start in
            // sync; the subscription ends when the row's Disposables are disposed.
            this.DataContext.WhenAnyValue(_ => _.IsMouseOver).Subscribe(_ => 
            {
                // Incidents that are not IMatrixIncidentViewModel are skipped.
                this.DataContext.Incidents.ToArraySynced().OfType<IMatrixIncidentViewModel>().ForEach(i => i.IsMouseOverRow = _);
            }).DisposeWith(this.Disposables);
        }

        protected override IncidentView CreateIncidentView(IncidentViewModel dataContext, BorderSides borders)
          => new MatrixIncidentView(dataContext, borders, this.Host, _context);
    }
}
