/*
 * Describes an observable undo history that can step back or be emptied.
 */
using ReactiveUI;

namespace Pelberia.Common.History
{
	public interface IHistory : IReactiveObject
	{
		bool CanUndo { get; }
		void Undo();
        void Clear();
	}
}
