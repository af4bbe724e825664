/*
 * Converts filter strings into Avalonia file picker types and chooses the window that should own a
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace Pelberia.Editor.View.Services
{
    internal static class DialogHelper
    {
        /// <summary>
        /// Null input yields an empty list and malformed entries are dropped. For example
        /// "Images|*.png; *.jpg" becomes type "Images" with patterns "*.png" and "*.jpg", while
        /// "Images" or "A|B|C" does not split into exactly two parts and is skipped.
        /// </summary>
        public static List<FilePickerFileType> ParseFilters(IEnumerable<string>? filterStrings) =>
            filterStrings?.Select(ToFileDialogFilter).Where(filter => filter != null).ToList() ??
            [];

        private static FilePickerFileType? ToFileDialogFilter(string filterString)
        {
            var filter = filterString.Split('|');
            if (filter.Length != 2)
            {
                return null;
            }

            return new FilePickerFileType(filter[0].Trim())
            {
                Patterns = filter[1].Split(';', StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToList()
            };
        }

        /// <summary>
        /// Falls back in order: the desktop window whose DataContext is the given object, then the
        /// active window, then the application's main window.
        /// </summary>
        public static Window? GetParentWindow(object? viewModelParent, Application? application = null)
        {
            application ??= Application.Current;

            if (viewModelParent != null)
            {
                var parent =
                    application.AsDesktop().Windows.FirstOrDefault(w => w.DataContext == viewModelParent);
                if (parent != null)
                {
                    return parent;
                }
            }

            var active = application.AsDesktop().Windows.FirstOrDefault(w => w.IsActive);
            if (active != null)
            {
                return active;
            }

            return application.MainWindow();
        }
    }
}
