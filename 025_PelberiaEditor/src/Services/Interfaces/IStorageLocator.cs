using Pelberia.Data;

namespace Pelberia.Editor.Services.Interfaces
{
    /// <summary>
    /// Central access to all local storage directories (cache, vendor, temp, captures, etc.)
    /// Allows changing the root directory, which re-anchors every path and updates the stored
    /// root for next launch. Defaults continue to use ProgramData/ApplicationData depending on flags.
    /// </summary>
    public interface IStorageLocator
    {
        /// <summary>
        /// The immutable platform default root directory
        /// (ProgramData/ApplicationData for Windows, ~/Library/Application Support for macOS)
        /// </summary>
        string DefaultRoot { get; }

        /// <summary>
        /// The current active root directory
        /// </summary>
        string Root { get; }

        /// <summary>
        /// The root value stored in the user configuration (used at launch to restore the last root)
        /// </summary>
        string StoredRoot { get; }

        /// <summary>
        /// The root folder for all vendor artifacts.
        /// </summary>
        string VendorRoot { get; }

        /// <summary>
        /// The root folder for all app artifacts.
        /// </summary>
        string AppRoot { get; }

        /// <summary>
        /// logs folder for logging
        /// </summary>
        string Logs { get; }

        /// <summary>
        /// Folder for holding user telemetry data
        /// </summary>
        string Telemetry { get; }

        /// <summary>
        /// Folder for holding media data
        /// </summary>
        string VideoCache { get; }

        /// <summary>
        /// Folder holding only local edits.
        /// </summary>
        string LocalVideoCache { get; }

        /// <summary>
        /// Folder for holding image data
        /// </summary>
        string ImageCache { get; }

        /// <summary>
        /// Folder for capture data (anywhere data is being put on the local computer)
        /// </summary>
        string CaptureStore { get; }

        /// <summary>
        /// Folder for importing/exporting data to/from the app
        /// </summary>
        string TempRoot { get; }

        /// <summary>
        /// The root folder for local database storage
        /// </summary>
        string LocalDatabaseRoot { get; }

        /// <returns>The directory containing tagging configurations for a given user profile.</returns>
        string GetTaggingUserDirectory(IUserProfile userProfile);

        /// <returns>The directory containing a database for a user profile.</returns>
        string GetOfflineDatabaseDirectory(IUserProfile userProfile);

        /// <summary>
        /// Sets the root directory, re-anchors all storage paths, persists the root to the
        /// user configuration (StorageRoot), and ensures the required subdirectories exist.
        /// </summary>
        /// <param name="root">The directory to use as the new root for all storage.</param>
        /// <returns>True when the root was applied; false if the path is invalid.</returns>
        bool SetRootDirectory(string root);

        /// <summary>
        /// Returns the user's Documents folder, or a default directory if it cannot be determined.
        /// </summary>
        string GetMyDocuments();

        /// <summary>
        /// Returns the user's Pictures folder, or a default directory if it cannot be determined.
        /// </summary>
        string GetMyPictures();

        /// <summary>
        /// Returns the user's Videos folder, or a default directory if it cannot be determined.
        /// </summary>
        string GetMyVideos();
    }
}
