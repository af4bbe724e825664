// Stand-in for Simple File Browser (yasirkula, namespace SimpleFileBrowser): the file dialog API. No dialog is drawn: a
// dialog shown stays open with its settings until the user's pick arrives (Submit, what the dialog's button does with the
// paths chosen, which must exist for a load dialog and match its pick mode) or HideDialog closes it (calling the cancel
// callback when asked); the filters set are kept for the next dialog.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode
        {
            Files = 0,
            Folders = 1,
            FilesAndFolders = 2,
        }

        public delegate void OnSuccess(string[] paths);

        public delegate void OnCancel();

        public class Filter
        {
            public readonly string name;
            public readonly HashSet<string> extensions;
            public readonly string defaultExtension;

            public Filter(string name, string extension)
            {
                this.name = name;
                extension = extension.ToLowerInvariant();
                extensions = new HashSet<string> { extension };
                defaultExtension = extension;
            }
        }

        private static readonly List<Filter> s_Filters = new List<Filter>();
        private static bool s_ShowAllFilesFilter = true;
        private static OnCancel s_OnCancel;
        private static OnSuccess s_OnSuccess;
        private static PickMode s_PickMode;
        private static bool s_IsSave;

        private static string s_DefaultFilter;

        public static bool IsOpen { get; private set; }

        public static void SetFilters(bool showAllFilesFilter, Filter[] filters)
        {
            s_ShowAllFilesFilter = showAllFilesFilter;
            s_Filters.Clear();
            if (filters != null)
                s_Filters.AddRange(filters);
        }

        /// <summary>Picks the filter with that extension as the one shown first.</summary>
        public static bool SetDefaultFilter(string defaultFilter)
        {
            string extension = defaultFilter?.ToLowerInvariant();
            if (s_Filters.Exists(f => f.extensions.Contains(extension)))
            {
                s_DefaultFilter = extension;
                return true;
            }
            return false;
        }

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
            => ShowDialog(onSuccess, onCancel, pickMode, false, title);

        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Save", string saveButtonText = "Save")
            => ShowDialog(onSuccess, onCancel, pickMode, true, title);

        /// <summary>The open dialog's title (what it asks for), or null.</summary>
        public static string Title { get; private set; }

        /// <summary>Only one dialog is open at a time.</summary>
        private static bool ShowDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool isSave, string title)
        {
            if (IsOpen)
                return false;
            IsOpen = true;
            s_OnSuccess = onSuccess;
            s_OnCancel = onCancel;
            s_PickMode = pickMode;
            s_IsSave = isSave;
            Title = title;
            return true;
        }

        /// <summary>
        /// The user picks these paths and confirms: the dialog closes and hands them on. A load
        /// dialog takes only paths that exist as what it picks (files or folders); otherwise it
        /// stays open and the answer says why.
        /// </summary>
        public static string Submit(params string[] paths)
        {
            if (!IsOpen)
                return "No file dialog is open";
            if (paths == null || paths.Length == 0)
                return "No path chosen";
            paths = paths.Select(Path.GetFullPath).ToArray();
            if (!s_IsSave)
            {
                foreach (var path in paths)
                {
                    bool isFile = File.Exists(path), isFolder = Directory.Exists(path);
                    if (s_PickMode == PickMode.Files && !isFile || s_PickMode == PickMode.Folders && !isFolder || !isFile && !isFolder)
                        return $"{path} is no {(s_PickMode == PickMode.Folders ? "folder" : "file")} to pick";
                }
            }
            IsOpen = false;
            Title = null;
            OnSuccess onSuccess = s_OnSuccess;
            s_OnSuccess = null;
            s_OnCancel = null;
            onSuccess?.Invoke(paths);
            return "Picked " + string.Join(", ", paths);
        }

        public static void HideDialog(bool invokeCancelCallback = false)
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            Title = null;
            OnCancel onCancel = s_OnCancel;
            s_OnCancel = null;
            s_OnSuccess = null;
            if (invokeCancelCallback)
                onCancel?.Invoke();
        }
    }
}
