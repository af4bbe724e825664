using System;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Services.TempEditAutoSaving
{
	/// <summary>
	/// Marks a block of system-driven editor writes that should not be tracked as temporary user edits.
	/// </summary>
	internal static class SystemWriteScope
	{
		/// <summary>
		/// AsyncLocal keeps the depth per async flow, so suppression follows awaits but does not
		/// leak into unrelated work.
		/// </summary>
		private static readonly System.Threading.AsyncLocal<int> EditWriteTrackingSuppressedDepth = new();

		public static bool IsEditWriteTrackingSuppressed => EditWriteTrackingSuppressedDepth.Value > 0;

		public static IDisposable SuppressEditWriteTracking()
		{
			return Begin(EditWriteTrackingSuppressedDepth);
		}

		private static IDisposable Begin(System.Threading.AsyncLocal<int> depth)
		{
			depth.Value++;
			int ended = 0;
			// Interlocked.Exchange makes repeated Dispose calls decrement only once, keeping
			// nested scopes balanced.
			return Disposable.Create(() =>
			{
				if (System.Threading.Interlocked.Exchange(ref ended, 1) == 0)
				{
					depth.Value--;
				}
			});
		}
	}
}
