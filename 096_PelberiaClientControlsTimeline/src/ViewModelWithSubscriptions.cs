/*
 * Gives view models one CompositeDisposable that collects their subscriptions, so a single Dispose
 * call releases all of them together.
 */
using DynamicData.Binding;
using System;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;

namespace Pelberia.Client.Controls.Timeline {
	public class ViewModelWithSubscriptions : ReactiveUI.ReactiveObject, IDisposable {
		public CompositeDisposable Disposables { get; } = new CompositeDisposable();

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool isDisposing) {
			if (isDisposing) {
				Disposables?.Dispose();
			}
		}
	}
}
