/*
 * Builds AppKit NSMenu trees from Avalonia NativeMenu models and keeps them in step with later
 * model changes. Each Avalonia item gets one MenuItemDescriptor, cached in _descriptors, which
 * holds its NSMenuItem and the reactive subscriptions that push header, enabled state, icon,
 * gesture and checked state onto it. GetNativeMenu walks a menu's items and creates descriptors
 * only for items it has not seen before. It also recurses into a submenu whenever an item's Menu
 * property changes. Visibility comes from the NativeMenuItemEx.IsVisible attached property, which
 * the constructor watches for the whole renderer. WindowMenuItem and EditMenuItem get special
 * handling: a Windows list registered with the application, and an Edit menu built from standard
 * AppKit selectors.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using AppKit;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Foundation;
using ObjCRuntime;
using ReactiveUI;
using Pelberia.Editor.Avalonia.Mac.Utils;
using Pelberia.Editor.View.Controls;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public class NativeMenuRenderer
{
	#region Fields

	/// <summary>
	/// Keyed by Avalonia item. An item already present is skipped on later GetNativeMenu calls, so
	/// its NSMenuItem is never added again or rebuilt.
	/// </summary>
	private Dictionary<NativeMenuItemBase, MenuItemDescriptor> _descriptors =
		new Dictionary<NativeMenuItemBase, MenuItemDescriptor>();

	#endregion

	#region Constructors

	public NativeMenuRenderer()
	{
		// Watches IsVisible changes on every object but updates only items that already have a
		// descriptor. An earlier change is picked up when the descriptor is created. A missing new
		// value hides the item.
		NativeMenuItemEx.IsVisibleProperty.Changed.Subscribe(change =>
		{
			if (change.Sender is NativeMenuItemBase nativeMenuItemBase)
			{
				if (this._descriptors.TryGetValue(nativeMenuItemBase, out MenuItemDescriptor descriptor))
				{
					descriptor.NativeMenuItem.Hidden = !change.NewValue.GetValueOrDefault();
				}
			}
		});
	}

	#endregion

	#region Methods

	/// <summary>
	/// Appends an NSMenuItem to nativeMenu for each not-yet-known item of menu and returns
	/// nativeMenu itself. Nested menus are built recursively through the Menu subscription below.
	/// </summary>
	public NSMenu GetNativeMenu(NativeMenu menu, NSMenu nativeMenu)
	{
		foreach (NativeMenuItemBase item in menu.Items)
		{
			MenuItemDescriptor descriptor;
			if (this._descriptors.TryGetValue(item, out descriptor) == false)
			{
				descriptor = new MenuItemDescriptor(item);
				this._descriptors.Add(item, descriptor);

				descriptor.NativeMenuItem.Hidden = !NativeMenuItemEx.GetIsVisible(descriptor.MenuItem);

				switch (descriptor.MenuItem)
				{
					case WindowMenuItem windowMenuItem:
						{
							// This submenu is handed to NSApplication as its Windows menu, and
							// AppKit lists the open windows in it.
							NSMenu menuForWindowsList = new NSMenu(windowMenuItem.Header);

							nativeMenu.SetSubmenu(menuForWindowsList, descriptor.NativeMenuItem);

							NSApplication.SharedApplication.WindowsMenu = menuForWindowsList;
							break;
						}
					case EditMenuItem editMenuItem:
						{
							// A separate Edit item is built and added straight to the
							// application's main menu. The descriptor's own item is still added to
							// nativeMenu further down.
							NSMenuItem editMenu = new NSMenuItem()
							{
								Title = editMenuItem.Header,
								Submenu = new NSMenu(editMenuItem.Header)
							};

							// macOS expects these custom commands listed inside the Edit menu to get proper standard OS shortcuts (Cmd+C, Cmd+V, Cmd+X, Cmd+A)
							editMenu.Submenu.AddItem(new NSMenuItem("Copy", new Selector("copy:"), "c") { KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask});
							// These items are created without a target, so AppKit sends their
							// selectors to the first responder.
							editMenu.Submenu.AddItem(new NSMenuItem("Paste", new Selector("paste:"), "v") { KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask});
							editMenu.Submenu.AddItem(new NSMenuItem("Cut", new Selector("cut:"), "x") { KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask });
							editMenu.Submenu.AddItem(new NSMenuItem("Select All", new Selector("selectAll:"), "a") { KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask });

							NSApplication.SharedApplication.MainMenu.AddItem(editMenu);

							// While a command is set, the Edit menu is hidden whenever CanExecute
							// is false, re-checked on each CanExecuteChanged. Without a command it
							// stays visible.
							if (editMenuItem.Command != null)
							{
								bool isEnabled = editMenuItem.Command.CanExecute(editMenuItem.CommandParameter);

								editMenu.Hidden = isEnabled == false;

								// subscribe to command changes
								editMenuItem.Command.CanExecuteChanged += (sender, args) =>
								{
									bool isEnabled = editMenuItem.Command.CanExecute(editMenuItem.CommandParameter);

									editMenu.Hidden = !isEnabled;
								};
							}

							break;
						}
				}

				nativeMenu.AddItem(descriptor.NativeMenuItem);

				if (item is NativeMenuItem menuItem)
				{
					if (item is WindowMenuItem || item is EditMenuItem)
					{
						// skip windows and edit menu item
					}
					else
					{
						// WhenAnyValue emits the current Menu at once and again on every change.
						// The subscription is disposed together with the descriptor's other
						// subscriptions.
						menuItem.WhenAnyValue(x => x.Menu).Subscribe(subMenu =>
						{
							if (subMenu != null)
							{
								NSMenu subNativeMenu = new NSMenu(descriptor.NativeMenuItem.Title)
								{
									AutoEnablesItems = false
								};
								
								// Drops the click action wired for the Activated handler, so the
								// item serves only to open its submenu.
								descriptor.NativeMenuItem.Action = null;

								// Each submenu gets a fresh NSMenu with AutoEnablesItems off, so
								// the Enabled values pushed from IsEnabled are not recomputed by
								// AppKit.
								nativeMenu.SetSubmenu(
									GetNativeMenu(subMenu, subNativeMenu),
									descriptor.NativeMenuItem);
							}
							else
							{
								// When Menu becomes null, an existing submenu is replaced by an
								// empty one rather than removed.
								if (descriptor.NativeMenuItem.HasSubmenu)
								{
									descriptor.NativeMenuItem.Submenu = new NSMenu()
									{
										AutoEnablesItems = false
									};
								}
							}
						}).DisposeWith(descriptor.Subscriptions);
					}
					
				}
			}
		}

		return nativeMenu;
	}

	/// <summary>
	/// Translates an Avalonia gesture into AppKit's key equivalent and modifier mask, with Meta
	/// mapped to Command; for example, Shift+Meta gives ShiftKeyMask | CommandKeyMask. A key known
	/// to GetNSKey is used first, then GetKeyCode's string. A null gesture, Key.None or an unmapped
	/// key clears both values.
	/// </summary>
	internal static void SetKeyEquivalent(NSMenuItem menuItem, KeyGesture? key)
	{
		if (key != null && key.Key != Key.None)
		{
			NSEventModifierMask mask = default;
			if ((key.KeyModifiers & KeyModifiers.Shift) != 0)
			{
				mask |= NSEventModifierMask.ShiftKeyMask;
			}

			if ((key.KeyModifiers & KeyModifiers.Control) != 0)
			{
				mask |= NSEventModifierMask.ControlKeyMask;
			}

			if ((key.KeyModifiers & KeyModifiers.Alt) != 0)
			{
				mask |= NSEventModifierMask.AlternateKeyMask;
			}

			if ((key.KeyModifiers & KeyModifiers.Meta) != 0)
			{
				mask |= NSEventModifierMask.CommandKeyMask;
			}

			// Arrows
			NSKey? nsKey = KeyTransform.GetNSKey(key.Key);
			if (nsKey != null)
			{
				// NSKey values are AppKit function-key character codes, so the enum value cast to
				// char is the string the key equivalent expects.
				menuItem.KeyEquivalent = ((char)(ushort) nsKey).ToString();
				menuItem.KeyEquivalentModifierMask = mask;
				return;
			}

			string? keyCode = KeyTransform.GetKeyCode(key.Key);
			if (keyCode != null)
			{
				menuItem.KeyEquivalent = keyCode;
				menuItem.KeyEquivalentModifierMask = mask;
				return;
			}
		}

		menuItem.KeyEquivalent = "";
		menuItem.KeyEquivalentModifierMask = default;
	}

	#endregion

	/// <summary>
	/// Pairs an Avalonia item with its NSMenuItem and the disposables for every binding between
	/// them. For an item that is neither a separator nor a NativeMenuItem, NativeMenuItem stays
	/// null.
	/// </summary>
	private class MenuItemDescriptor
	{
		public NativeMenuItemBase MenuItem { get; }

		public NSMenuItem NativeMenuItem { get; }

		public CompositeDisposable Subscriptions { get; }

		public MenuItemDescriptor(NativeMenuItemBase menuItem)
		{
			this.Subscriptions = new CompositeDisposable();

			MenuItem = menuItem ?? throw new ArgumentNullException(nameof(menuItem));

			if (menuItem is NativeMenuItemSeparator separatorMenuItem)
			{
				this.NativeMenuItem = NSMenuItem.SeparatorItem;
			}
			else if (menuItem is NativeMenuItem menuItem1)
			{
				this.NativeMenuItem = new NSMenuItem(menuItem1.Header ?? string.Empty);

				SetupSubscriptions(menuItem1, this.NativeMenuItem);
			}
		}

		/// <summary>
		/// Each WhenAnyValue subscription fires immediately with the current value, so the
		/// NSMenuItem is fully set up by the time the constructor returns.
		/// </summary>
		private void SetupSubscriptions(NativeMenuItem menuItem, NSMenuItem nativeMenuItem)
		{
			// wire up click event
			Observable.FromEventPattern(h => nativeMenuItem.Activated += h, h => nativeMenuItem.Activated -= h)
				.Subscribe(_ =>
				{
					// A click runs the command only when one is set and CanExecute passes for the
					// current parameter.
					if (menuItem.Command != null)
					{
						if (menuItem.Command.CanExecute(menuItem.CommandParameter))
						{
							menuItem.Command.Execute(menuItem.CommandParameter);
						}
					}
				}).DisposeWith(this.Subscriptions);

			// wire up is-enabled
			menuItem.WhenAnyValue(x => x.IsEnabled).Subscribe(isEnabled =>
			{
				nativeMenuItem.Enabled = isEnabled;
			}).DisposeWith(this.Subscriptions);

			// Wire up header (title)
			menuItem.WhenAnyValue(x => x.Header).Subscribe(header =>
			{
				nativeMenuItem.Title = header ?? string.Empty;

				if (nativeMenuItem.HasSubmenu)
				{
					// Keeps an attached submenu's title matching the header.
					nativeMenuItem.Submenu.Title = header ?? string.Empty;
				}

			}).DisposeWith(this.Subscriptions);

			// Wire up icon
			menuItem.WhenAnyValue(x => x.Icon).Subscribe(icon =>
			{
				// The icon is requested at 16x16.
				nativeMenuItem.Image = icon.ToNsImage(new Size(16, 16));
			}).DisposeWith(this.Subscriptions);
			
			// Wire up gesture
			menuItem.WhenAnyValue(x => x.Gesture).Subscribe(key =>
			{
				SetKeyEquivalent(nativeMenuItem, key);
			}).DisposeWith(this.Subscriptions);

			// Wire up IsChecked
			menuItem.WhenAnyValue(x => x.IsChecked).Subscribe(isChecked =>
			{
				nativeMenuItem.State = isChecked ? NSCellStateValue.On : NSCellStateValue.Off;
			}).DisposeWith(this.Subscriptions);
		}
	}

}
