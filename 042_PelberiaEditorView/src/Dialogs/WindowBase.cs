/*
 * Hosts a view model as a movable, resizable top-level window with a taskbar entry. It restores a
 * saved position before showing and saves the position when closing. It calls the view model's
 * OnLoaded on the first Opened event only, and brings the window to front when the view model
 * asks. Closing and close keys go through a WindowCloseHelper that shares the view model. In
 * design mode all of this is skipped.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Converters;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Platform;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.ViewModel.Dialogs;
using System;
using Pelberia.Themes.Avalonia.Controls;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.View.Utilities;
using EventArgs = System.EventArgs;
using System.ComponentModel;
using Key = Avalonia.Input.Key;

namespace Pelberia.Editor.View.Dialogs
{
	public class WindowBase : AbstractWindow
	{
		private readonly WindowCloseHelper _closeHelper;
		private WindowViewModel _viewModel;

		private bool _needSave = true;

		public WindowViewModel ViewModel
		{
			get
			{
				return _viewModel;
			}
			// This is an init-only setter, so it runs once, in the constructor, and also hands the
			// view model to the close helper.
			private init
			{
				_viewModel = value;
				_closeHelper.ViewModel = value;
			}
		}

		public WindowBase(bool forwardHotkeysToSharedService = false)
		{
			// In the designer the constructor returns here, so _closeHelper stays null and no
			// behaviour is attached.
			if (Design.IsDesignMode)
			{
				return;
			}

			ShowInTaskbar = true;
			CanMove = true;
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			CanResize = true;
			this.GetBehaviors().Add(new HotKeyBehavior { ForwardToSharedService = forwardHotkeysToSharedService });
			_closeHelper = new WindowCloseHelper(this);
		}

		public WindowBase(WindowViewModel viewModel, bool forwardHotkeysToSharedService = false)
			: this(forwardHotkeysToSharedService)
		{
			if (Design.IsDesignMode)
			{
				return;
			}

			var iconUri = new Uri("avares://Pelberia/053_PelberiaEditor/src/Assets/appIcon.ico");
			if (AssetLoader.Exists(iconUri))
			{
				Icon = new WindowIcon(AssetLoader.Open(iconUri));
			}

			ViewModel = viewModel;
			MinHeight = ViewModel.MinHeight;
			MinWidth = ViewModel.MinWidth;
			// Opened can fire again when the window is shown again. This captured flag limits
			// OnLoaded to the first time.
			bool wasOpened = false;
			Opened += (_, _) =>
			{
				if (!wasOpened)
				{
					ViewModel?.OnLoaded();
				}
				wasOpened = true;
			};

			// This subscription is removed in OnClosed.
			ViewModel.BringWindowToFrontRequested += ViewModel_BringWindowToFrontRequested;

			Bind(TitleProperty, new Binding(path: nameof(Title)));
			
			Bind(CustomWindow.SubTitleProperty, new Binding(path: nameof(ViewModel.SubTitle)));
			Bind(CustomWindow.IsTitleVisibleProperty, new Binding { Path = nameof(ViewModel.IsTitleVisible), FallbackValue = true });

			// A hint of -1 lets the platform use its default title bar height.
			ExtendClientAreaTitleBarHeightHint = -1;
		}

		private void ViewModel_BringWindowToFrontRequested()
		{
			BringWindowToFront();
			Activate();
		}

		protected override void ShowDialogWindow()
		{
			// Re-arms the save so every showing stores its position at least once on close.
			_needSave = true;

			WindowPositionInfo configuration = null;

			if (ViewModel.IsPersistingPositionEnabled)
			{
				configuration = ViewModel.LoadPosition(this.GetScreensInfoString());
			}

			// The configuration is null when persistence is off, and it is applied that way.
			this.ApplyWindowPositionConfiguration(configuration, ViewModel.PersistenceMode, DependencyResolver.Get<IApplication>());

			ViewModel.Closing = false;

			if (ViewModel.IsModal)
			{
				ShowDialog(DesiredOwner ?? DialogHelper.GetParentWindow(ViewModel.Parent));
			}
			else
			{
				base.ShowDialogWindow();
				// Non-modal windows have the saved position applied a second time, after the
				// window is shown.
				this.ApplyWindowPositionConfigurationPostShow(configuration, ViewModel.PersistenceMode, DependencyResolver.Get<IApplication>());
			}
		}

		protected override void OnClosing(WindowClosingEventArgs e)
		{
			// _needSave stops a second save when OnClosing runs again within the same close.
			if (ViewModel.IsPersistingPositionEnabled && _needSave)
			{
				ViewModel.SavePosition(WindowPositionUtils.GetWindowPositionConfiguration(this), WindowPositionUtils.GetScreensInfoString(this));
				_needSave = false;
			}

			_closeHelper.OnClosing(e);
			base.OnClosing(e);

			// If the helper or the base class cancelled the close, the next attempt saves again.
			// For example, an asynchronous confirmation cancels this pass, and the close it posts
			// later saves once more.
			if (e.Cancel)
			{
				_needSave = true;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			_closeHelper.OnClosed(e);

			// ViewModel is null for the parameterless constructor.
			if (ViewModel != null)
			{
				ViewModel.BringWindowToFrontRequested -= ViewModel_BringWindowToFrontRequested;
			}

			base.OnClosed(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (_closeHelper.OnKeyDown(e))
			{
				return;
			}
			base.OnKeyDown(e);
		}
	}
}
