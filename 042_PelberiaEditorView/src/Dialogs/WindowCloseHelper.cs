/*
 * Decides whether a window may close, using its DialogViewModel. A confirmed close passes straight
 * through. A close is blocked outright when the view model is not closeable by the system.
 * Otherwise the view model's OnClosing decides; if that is still running, this close is cancelled
 * and a new one is posted once it confirms. Escape and Ctrl/Cmd+W also start a close. A close the
 * view model did not start marks it user-closed and calls GoBack.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia.Input;
using Avalonia.Threading;
using Pelberia.Client;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs
{
	internal partial class WindowCloseHelper
	{
		private readonly AbstractWindow _window;

		public DialogViewModel ViewModel { get; set; }

		/// <summary>
		/// Once true, this flag never goes back to false, so later OnClosing calls return at once.
		/// </summary>
		private bool _closeConfirmed;

		public WindowCloseHelper(AbstractWindow window)
		{
			_window = window ?? throw new ArgumentNullException(nameof(window));
		}

		public void OnClosing(CancelEventArgs e)
		{
			if (_closeConfirmed)
			{
				// close confirmed. No need to confirm close again
				return;
			}

			if (ViewModel == null || ViewModel.Closing)
			{
				_closeConfirmed = true;
				return;
			}

			if (!ViewModel.IsCloseableBySystem && !ViewModel.Closing)
			{
				_closeConfirmed = false;
				e.Cancel = true;
				return;
			}

			Task<bool> task = ViewModel.OnClosing();
			// A synchronous false leaves the flag false, so the next close attempt asks the view
			// model again.
			if (task.Status == TaskStatus.RanToCompletion) // Check for result directly here because it's faster.
			{
				_closeConfirmed = task.Result;
				e.Cancel = !task.Result;
			}
			else
			{
				e.Cancel = true;
				// When the continuation confirms, InitClose runs Close again, and OnClosing then
				// returns early because the flag is set.
				task.ContinueWith(res =>
				{
					_closeConfirmed = res.Result;
					if (_closeConfirmed)
					{
						InitClose();
					}
				});
			}
		}

		public void OnClosed(EventArgs e)
		{
			if (ViewModel == null)
			{
				return;
			}

			// Closing is false when the user or the system closed the window rather than the view
			// model.
			if (!ViewModel.Closing)
			{
				ViewModel.ClosingByUser = true;
				ViewModel.GoBack();
			}
		}

		public bool OnKeyDown(KeyEventArgs e)
		{
			// Ctrl/Cmd+W is also ignored when the view model is not closeable by Escape.
			if (!ViewModel.IsCloseableByEscape)
			{
				return false;
			}

			if (_window.CloseOnCtrlOrCmdW && e.Key == Key.W && ((!PlatformHelper.IsOsx && e.KeyModifiers == KeyModifiers.Control) || (PlatformHelper.IsOsx && e.KeyModifiers == KeyModifiers.Meta)))
			{
				e.Handled = true;
				InitClose();
				return true;
			}

			if (e.Key == Key.Escape)
			{
				e.Handled = true;
				InitClose();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Closes the window on the UI thread (the OnClosing continuation runs on another thread);
		/// the close then passes OnClosing again.
		/// </summary>
		private void InitClose() => Dispatcher.UIThread.Post(() => _window.Close());
	}
}
