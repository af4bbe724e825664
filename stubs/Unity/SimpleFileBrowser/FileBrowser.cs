// Stand-in for Simple File Browser (yasirkula, namespace SimpleFileBrowser): the file dialog API. No dialog is drawn and no
// user picks: a dialog shown stays open with its settings until HideDialog closes it (calling the cancel callback when
// asked); the filters set are kept for the next dialog.
using System.Collections.Generic;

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
            => ShowDialog(onCancel);

        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Save", string saveButtonText = "Save")
            => ShowDialog(onCancel);

        /// <summary>Only one dialog is open at a time.</summary>
        private static bool ShowDialog(OnCancel onCancel)
        {
            if (IsOpen)
                return false;
            IsOpen = true;
            s_OnCancel = onCancel;
            return true;
        }

        public static void HideDialog(bool invokeCancelCallback = false)
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            OnCancel onCancel = s_OnCancel;
            s_OnCancel = null;
            if (invokeCancelCallback)
                onCancel?.Invoke();
        }
    }
}
