using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Interfaces;

/// <summary>
/// Repository for reading and storing window position information.
/// </summary>
public interface IWindowPositionRepository
{
    /// <summary>
    /// Loads a windows position based on the passed arguments.
    /// </summary>
    WindowPositionInfo LoadPosition(string screensInfo, WindowPersistenceMode persistenceMode,
        string persistencePrefix, string windowPersistenceName);

    /// <summary>
    /// Saves a windows position based on the passed arguments.
    /// </summary>
    /// <returns>
    /// True if window position is different than the stored position.
    /// </returns>
    bool SavePosition(WindowPositionInfo config, string screensInfo, WindowPersistenceMode persistenceMode,
        string persistencePrefix, string windowPersistenceName);
}
