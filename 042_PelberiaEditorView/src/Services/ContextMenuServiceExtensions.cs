/*
 * Turns a ContextMenuItemViewModel into an Avalonia MenuItem through a chain of extension calls.
 * Each call changes the item and returns that same item, so the calls can be strung together. Most
 * properties are copied once at build time; only IsEnabled is bound and keeps following the view
 * model afterwards. Optional values such as icon, colors and hot key leave the item untouched when
 * absent, so theme defaults stay.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using Serilog;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Themes.Avalonia;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Services
{
    internal static class ContextMenuServiceExtensions
    {
        /// <summary>
        /// Checkable items become a CheckableMenuItem whose check state is copied at creation, so
        /// later changes to IsChecked on the view model do not reach the item; all other items are
        /// a plain MenuItem.
        /// </summary>
        public static MenuItem CreateMenuItem(this ContextMenuItemViewModel menuItemViewModel) =>
            !menuItemViewModel.IsCheckable
                ? new MenuItem()
                : new CheckableMenuItem()
                {
                    IsChecked = menuItemViewModel.IsChecked,
                    IsCheckInvisible = menuItemViewModel.IsCheckInvisible
                };

        public static Separator CreateSeparator()
        {
            var separator = new Separator();
            // The "Horizontal" style class lets theme styles that select on it apply to this
            // separator.
            separator.Classes.Add("Horizontal");
            return separator;
        }

        public static MenuItem SetTag(this MenuItem menuItem,
            ContextMenuItemViewModel menuItemViewModel)
        {
            // Keeps the view model on the control, so code that handles the menu can get back to
            // the item's data from the MenuItem.
            menuItem.Tag = menuItemViewModel;
            return menuItem;
        }

        public static MenuItem SetHeader(this MenuItem menuItem,
            ContextMenuItemViewModel menuItemViewModel)
        {
            menuItem.Header = menuItemViewModel.Text;
            return menuItem;
        }

        public static MenuItem SetIcon(this MenuItem menuItem,
            ContextMenuItemViewModel menuItemViewModel)
        {
            if (!string.IsNullOrEmpty(menuItemViewModel.IconResourceName))
            {
                // The lookup is skipped when there is no current application, and a missing
                // resource gives null; in both cases any existing icon stays in place.
                var iconObject = Application.Current?.FindResource(menuItemViewModel.IconResourceName);
                if (iconObject != null)
                {
                    menuItem.Icon = iconObject;
                }
            }

            return menuItem;
        }

        public static MenuItem SetBackground(this MenuItem menuItem,
            ContextMenuItemViewModel menuItemViewModel)
        {
            var backgroundColorValue = menuItemViewModel.Background;
            // A null color leaves the theme brush in place; a value is converted to an Avalonia
            // color and wrapped in a new brush. SetForeground follows the same rule.
            if (backgroundColorValue.HasValue)
            {
                menuItem.Background = new SolidColorBrush(backgroundColorValue.Value.ToAvaloniaColor());
            }

            return menuItem;
        }

        public static MenuItem SetForeground(this MenuItem menuItem,
            ContextMenuItemViewModel menuItemViewModel)
        {
            var foregroundColorValue = menuItemViewModel.Foreground;
            if (foregroundColorValue.HasValue)
            {
                menuItem.Foreground = new SolidColorBrush(foregroundColorValue.Value.ToAvaloniaColor());
            }

            return menuItem;
        }

        public static MenuItem SetCommand(this MenuItem menuItem,
            ContextMenuItemViewModel menuItemViewModel)
        {
            menuItem.Command = menuItemViewModel.Command;
            menuItem.CommandParameter = menuItemViewModel.CommandParameter;
            return menuItem;
        }

        public static MenuItem SetInputGestureString(this MenuItem menuItem,
            ContextMenuItemViewModel menuItemViewModel)
        {
            if (!menuItemViewModel.HotKey.HasValue)
            {
                return menuItem;
            }

            var hotKey = menuItemViewModel.HotKey.Value;
            try
            {
                // A false flag logs a warning and an exception logs an error. Neither stops the
                // menu from being built; the item simply shows no gesture text.
                var (success, keyGesture) = AvaloniaKeyMap.TryGetAvaloniaKeyGesture(hotKey);
                if (success)
                {
                    menuItem.InputGesture = keyGesture;
                }
                else
                {
                    Log.Warning("Input gesture not found {HotkeyKey} {HotkeyModifiers}", hotKey.Key,
                        hotKey.Modifiers);
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error while converting input gesture {HotkeyKey} {HotkeyModifiers}", hotKey.Key,
                    hotKey.Modifiers);
            }

            return menuItem;
        }

        public static MenuItem BindIsEnabled(this MenuItem menuItem,
            ContextMenuItemViewModel menuItemViewModel)
        {
            // The binding names the view model as its Source, so it works whatever the item's
            // DataContext is, and it tracks IsEnabled changes that the view model announces.
            var isEnabledBinding = new Binding
            {
                Source = menuItemViewModel,
                Path = nameof(menuItemViewModel.IsEnabled)
            };
            menuItem.Bind(InputElement.IsEnabledProperty, isEnabledBinding);

            return menuItem;
        }
    }
}
