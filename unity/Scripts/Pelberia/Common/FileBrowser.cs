using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Pelberia.Common
{
    /// <summary>
    /// The app's file dialogs as tasks, over Simple File Browser: pick one file or a folder, null
    /// when cancelled. Folders picked are kept as security bookmarks (what a sandboxed macOS build
    /// needs to reach them again); a path read back is the nearest bookmarked folder holding it.
    /// </summary>
    public static class FileBrowser
    {
        private const string BookmarksPref = "FileBrowserSecurityBookmarks";

        public static Task<string> OpenSingleFile(string title, string initialPath, params string[] extensions)
            => OpenSingleFile(title, initialPath, null, extensions);

        public static Task<string> OpenSingleFile(string title, string initialPath, string initialFileName, params string[] extensions)
        {
            var filters = extensions.Where(e => !string.IsNullOrEmpty(e))
                .Select(e => new SimpleFileBrowser.FileBrowser.Filter(e.ToUpperInvariant(), "." + e.TrimStart('.'))).ToArray();
            SimpleFileBrowser.FileBrowser.SetFilters(filters.Length == 0, filters);
            if (filters.Length > 0)
                SimpleFileBrowser.FileBrowser.SetDefaultFilter(filters[0].defaultExtension);
            return Show(SimpleFileBrowser.FileBrowser.PickMode.Files, title, initialPath, initialFileName);
        }

        public static Task<string> OpenFolder(string title, string initialPath)
            => Show(SimpleFileBrowser.FileBrowser.PickMode.Folders, title, initialPath, null);

        private static Task<string> Show(SimpleFileBrowser.FileBrowser.PickMode mode, string title, string initialPath, string initialFileName)
        {
            var result = new TaskCompletionSource<string>();
            if (!SimpleFileBrowser.FileBrowser.ShowLoadDialog(paths => result.TrySetResult(paths.FirstOrDefault()), () => result.TrySetResult(null),
                    mode, false, string.IsNullOrEmpty(initialPath) ? null : initialPath, string.IsNullOrEmpty(initialFileName) ? null : initialFileName, title))
            {
                result.TrySetResult(null);
            }
            return result.Task;
        }

        public static void CreateSecurityBookmark(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            var bookmarks = Bookmarks();
            var full = Path.GetFullPath(path);
            if (!bookmarks.Contains(full))
            {
                bookmarks.Add(full);
                PlayerPrefs.SetString(BookmarksPref, string.Join("\n", bookmarks));
            }
        }

        /// <summary>The nearest bookmarked folder that is or holds the path (which may be a parent of it), else the path unchanged.</summary>
        public static string GetClosestSecurityBookmarkedPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            var full = Path.GetFullPath(path);
            var holder = Bookmarks().Where(b => full == b || full.StartsWith(b.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                .OrderByDescending(b => b.Length).FirstOrDefault();
            return holder ?? path;
        }

        private static List<string> Bookmarks() =>
            PlayerPrefs.GetString(BookmarksPref, "").Split('\n').Where(b => b.Length > 0).ToList();
    }
}
