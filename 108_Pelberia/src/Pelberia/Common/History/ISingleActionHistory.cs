/*
 * Adds to IHistory snapshots that take an undo callback, plus CanClear.
 */
using System;
using ReactiveUI;

namespace Pelberia.Common.History
{
	public interface ISingleActionHistory : IHistory
	{
		void Snapshot(Action undoAction);

		bool CanClear { get; }
	}
}
