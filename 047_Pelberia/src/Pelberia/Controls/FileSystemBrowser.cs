/*
 * A content control whose OpenCommand shows either a folder dialog or a file dialog on the first
 * Window among its logical ancestors, then writes the choice back into FileName and FileNames. The
 * constructor wraps Open in that command. Open finds the hosting window once and caches it, then
 * reads Title, InitialDirectory, AllowMultiple, FilterName and FilterExtension to set up the
 * dialog. FileName binds two-way by default, so a value set on it also seeds the next dialog.
 * FileNames binds one-way to source and only reports results outward.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;
using ReactiveUI;
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.LogicalTree;

namespace Pelberia.Controls
{
    /// <summary>
    /// Select file or folder
    /// </summary>
    public class FileSystemBrowser : ContentControl
    {
        /// <summary>
        /// Backing field for the direct property IsFolderPicker; false makes Open show a file
        /// dialog.
        /// </summary>
        private bool _isFolderPicker = false;
        /// <summary>
        /// Set by the constructor through the private setter, which raises OpenCommandProperty
        /// changes for bindings.
        /// </summary>
        private System.Windows.Input.ICommand _openCommand;
        /// <summary>
        /// Cached ancestor Window, filled by Open and reused on later calls; it stays null until an
        /// ancestor Window is found.
        /// </summary>
        private Window _rootWindow;

        /// <summary>
        /// Is folder picker
        /// </summary>
        public bool IsFolderPicker
        {
            get => _isFolderPicker;
            // SetAndRaise stores the value and raises the change for IsFolderPickerProperty, so
            // bindings see updates to the direct property.
            set => SetAndRaise(IsFolderPickerProperty, ref _isFolderPicker, value);
        }
        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        /// <summary>
        /// File name select
        /// </summary>
        public string FileName
        {
            get => GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }
        /// <summary>
        /// Initial directory dialog
        /// </summary>
        public string InitialDirectory
        {
            get => GetValue(InitialDirectoryProperty);
            set => SetValue(InitialDirectoryProperty, value);
        }
        /// <summary>
        /// Select file names
        /// </summary>
        public string[] FileNames
        {
            get => GetValue(FileNamesProperty);
            set => SetValue(FileNamesProperty, value);
        }
        /// <summary>
        /// Enable multiple select file
        /// </summary>
        public bool AllowMultiple
        {
            get => GetValue(AllowMultipleProperty);
            set => SetValue(AllowMultipleProperty, value);
        }
        /// <summary>
        /// Filter extension in file dialog
        /// </summary>
        public string FilterExtension
        {
            get => GetValue(FilterExtensionProperty);
            set => SetValue(FilterExtensionProperty, value);
        }
        /// <summary>
        /// Filter name in file dialog
        /// </summary>
        public string FilterName
        {
            get => GetValue(FilterNameProperty);
            set => SetValue(FilterNameProperty, value);
        }
        /// <summary>
        /// Open command to show dialog
        /// </summary>
        public System.Windows.Input.ICommand OpenCommand
        {
            get => _openCommand;
            private set => SetAndRaise(OpenCommandProperty, ref _openCommand, value);
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public FileSystemBrowser()
        {
            // Open becomes the asynchronous body that runs each time the command executes.
            OpenCommand = ReactiveCommandFactory.CreateAsyncTask(Open, null);
        }

        private async Task Open()
        {
            // The search waits until the first open because logical ancestors exist only once the
            // control is placed in the tree.
            if (_rootWindow == null)
                _rootWindow = FirstOrDefaultLogicalParent<Window>(this);

            // With no window to own the dialog, nothing is shown and every property keeps its
            // value.
            if (_rootWindow == null)
                return;

            if (IsFolderPicker)
            {
                // The folder dialog starts from the current FileName, so a previously picked
                // folder is where it opens.
                var dialog = new OpenFolderDialog()
                {
                    Directory = FileName,
                };

                var selectedFolder = await dialog.ShowAsync(_rootWindow);
                // A cancelled or blank result leaves FileName as it was.
                if (!string.IsNullOrWhiteSpace(selectedFolder))
                    FileName = selectedFolder;

                // Folder mode yields no file list, so any earlier list is cleared.
                FileNames = null;
            }
            else
            {
                // FileName preselects a file, while InitialDirectory chooses the directory the
                // dialog opens in.
                var dialog = new OpenFileDialog()
                {
                    InitialFileName = FileName,
                    AllowMultiple = AllowMultiple,
                    Directory = InitialDirectory,
                    Title = Title
                };

                // A single filter is added, and only when an extension is given; FilterName is
                // passed through even when null.
                if(!string.IsNullOrWhiteSpace(FilterExtension))
                {
                    dialog.Filters.Add(new FileDialogFilter() { Name = FilterName, Extensions = { FilterExtension } });
                }

                var files = await dialog.ShowAsync(_rootWindow);
                // A null result from a cancelled dialog makes FileNames null; otherwise blank
                // entries are dropped, so the results "a.txt" and "" give an array of one.
                FileNames = files?.Where(f => !string.IsNullOrWhiteSpace(f)).ToArray();
                // FileName follows the first kept path, and an empty or null list sets it to null,
                // so cancelling the file dialog clears FileName, unlike folder mode.
                FileName = FileNames != null && FileNames.Length > 0 ? FileNames[0] : null;
            }
        }

        /// <summary>
        /// Starts from the parent of the given element and walks LogicalParent links, so the
        /// element itself is never returned even if it is a T; gives default(T) when no ancestor
        /// matches.
        /// </summary>
        private static T FirstOrDefaultLogicalParent<T>(ILogical logical)
        {
            System.CommonContract.Requires<System.ArgumentNullException>(logical != null);

            logical = logical?.LogicalParent;
            while (logical != null)
            {
                if (logical is T pr)
                    return pr;

                logical = logical.LogicalParent;
            }

            return default;
        }

        /// <summary>
        /// Title avalonia property
        /// </summary>
        public static readonly StyledProperty<string> TitleProperty = AvaloniaProperty.Register<FileSystemBrowser, string>(nameof(Title));
        /// <summary>
        /// FileName avalonia property
        /// </summary>
        public static readonly StyledProperty<string> FileNameProperty = AvaloniaProperty.Register<FileSystemBrowser, string>(nameof(FileName), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);
        /// <summary>
        /// InitialDirectory avalonia property
        /// </summary>
        public static readonly StyledProperty<string> InitialDirectoryProperty = AvaloniaProperty.Register<FileSystemBrowser, string>(nameof(InitialDirectory));
        /// <summary>
        /// Select file names
        /// </summary>
        public static readonly StyledProperty<string[]> FileNamesProperty = AvaloniaProperty.Register<FileSystemBrowser, string[]>(nameof(FileNames), defaultBindingMode: Avalonia.Data.BindingMode.OneWayToSource);
        /// <summary>
        /// Allow multiple avalonia property
        /// </summary>
        public static readonly StyledProperty<bool> AllowMultipleProperty = AvaloniaProperty.Register<FileSystemBrowser, bool>(nameof(AllowMultiple));
        /// <summary>
        /// Filter extension avalonia property
        /// </summary>
        public static readonly StyledProperty<string> FilterExtensionProperty = AvaloniaProperty.Register<FileSystemBrowser, string>(nameof(FilterExtension));
        /// <summary>
        /// Filter name avalonia property
        /// </summary>
        public static readonly StyledProperty<string> FilterNameProperty = AvaloniaProperty.Register<FileSystemBrowser, string>(nameof(FilterName));
        /// <summary>
        /// Is folder picker avalonia property
        /// </summary>
        public static readonly DirectProperty<FileSystemBrowser, bool> IsFolderPickerProperty = AvaloniaProperty.RegisterDirect<FileSystemBrowser, bool>(nameof(IsFolderPicker),
            c => c.IsFolderPicker, (c, v) => c.IsFolderPicker = v);
        /// <summary>
        /// OpenCommand avalonia property
        /// </summary>
        public static readonly DirectProperty<FileSystemBrowser, System.Windows.Input.ICommand> OpenCommandProperty = AvaloniaProperty.RegisterDirect<FileSystemBrowser, System.Windows.Input.ICommand>(nameof(OpenCommand),
            c => c.OpenCommand, (c, v) => c.OpenCommand = v);
    }
}
