/*
 * Shows a view-model-driven dialog as a fixed window centred on its owner that stays off the
 * taskbar. A WindowCloseHelper shares the dialog's view model and decides how closing and close
 * keys are handled. Modal dialogs pick an owner window before they are shown.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using EventArgs = System.EventArgs;

using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Services;

using Avalonia.Controls.Templates;

namespace Pelberia.Editor.View.Dialogs
{
	public class DialogBase : WindowWithEffect
	{
		public static readonly StyledProperty<IDataTemplate> ActionButtonsTemplateProperty = AvaloniaProperty.Register<DialogBase, IDataTemplate>(
			nameof(ActionButtonsTemplate), defaultValue: null, inherits: false, defaultBindingMode: BindingMode.OneWay);

		public static readonly StyledProperty<IBrush> TitleForegroundProperty = AvaloniaProperty.Register<DialogBase, IBrush>(
			nameof(TitleForeground), defaultValue: null, inherits: false, defaultBindingMode: BindingMode.OneWay);

		public IDataTemplate ActionButtonsTemplate
		{
			get { return GetValue(ActionButtonsTemplateProperty); }
			set { SetValue(ActionButtonsTemplateProperty, value); }
		}

		public IBrush TitleForeground
		{
			get { return GetValue(TitleForegroundProperty); }
			set { SetValue(TitleForegroundProperty, value); }
		}

		// CustomWindow keys its theme to Window; the dialogs take the DialogBase theme (content over the action buttons row).
		protected override System.Type StyleKeyOverride => typeof(DialogBase);

		private readonly WindowCloseHelper _closeHelper;

		private DialogViewModel _viewModel;

		/// <summary>
		/// Dialog ViewModel.
		/// </summary>
		public DialogViewModel ViewModel
		{
			get
			{
				return _viewModel;
			}
			private set
			{
				_viewModel = value;
				// The helper already exists here, because the view-model constructor chains to the
				// parameterless one, which creates it first.
				_closeHelper.ViewModel = value;
			}
		}

		public DialogBase()
		{
			ShowInTaskbar = false;
			CanMove = false;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			CanResize = false;

			// On macOS the dialog keeps only its border and loses the system title bar.
			if (IsOsx)
			{
				SystemDecorations = SystemDecorations.BorderOnly;
			}

			_closeHelper = new WindowCloseHelper(this);
		}

		public DialogBase(DialogViewModel viewModel)
			: this()
		{
			ViewModel = viewModel;

			// The dialog's hotkey behaviour takes its key whitelist from the view model.
			this.GetBehaviors().Add(new HotKeyBehavior
			{
				UseKeyWhitelist = viewModel.UseKeyWhitelist,
				KeysWhitelist = viewModel.KeysWhitelist,
			});

			// With no Source set, this binds the window title one-way to a Title property on the
			// DataContext.
			Bind(TitleProperty, new Binding(path: nameof(Title)) { Mode = BindingMode.OneWay });
		}

		protected override void ShowDialogWindow()
		{
			if (ViewModel.IsModal)
			{
				if (Owner is Window ownerWindow)
				{
					// A modal dialog blocks its owner, so a minimized owner is restored before the
					// dialog is shown.
					if (ownerWindow.WindowState == WindowState.Minimized)
					{
						ownerWindow.WindowState = WindowState.Normal;
					}
					ShowDialog(ownerWindow);
				}
				else
				{
					// With no owner window set, the owner is DesiredOwner, or else the window
					// found from the view model's Parent.
					ShowDialog(DesiredOwner ?? DialogHelper.GetParentWindow(ViewModel.Parent));
				}
			}
			else
			{
				base.ShowDialogWindow();
			}
		}

		/// <summary>
		/// The helper runs first so it can set e.Cancel before the base class sees the event.
		/// </summary>
		protected override void OnClosing(WindowClosingEventArgs e)
		{
			_closeHelper.OnClosing(e);
			base.OnClosing(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			_closeHelper.OnClosed(e);
			base.OnClosed(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The helper returns true once it has consumed Escape or Ctrl/Cmd+W and started a
			// close, so the base class never gets that key.
			if (_closeHelper.OnKeyDown(e))
			{
				return;
			}
			base.OnKeyDown(e);
		}
	}
}
