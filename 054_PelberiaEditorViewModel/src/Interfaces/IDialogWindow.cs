/*
 * Window abstraction that a dialog drives: it can be shown, activated, closed with a flag that
 * says whether the user started it, and given a data context. It raises Closed, exposes move,
 * close and enabled switches, and holds a CompositeDisposable.
 */
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IDialogWindow
	{
		public CompositeDisposable Disposables { get; }

        public bool CanMove { get; set; }
        public bool CanClose { get; set; }
        public bool IsEnabled { get; set; }

        event Action Closed;

        void Close(bool initiatedByUser);

        void ShowDialog();

        void Activate();

        void SetDataContext(object dataContext);
    }
}
