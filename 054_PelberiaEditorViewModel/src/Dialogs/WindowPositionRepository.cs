/*
 * Stores and reads window positions in settings under a key built from a prefix, the screen layout
 * text and the window's persistence name. As a result, one window keeps separate positions for
 * each screen setup. Load and save both do nothing when the persistence mode is None. Otherwise
 * they check their arguments, then catch and log any settings failure, returning null or false
 * instead of throwing.
 */
using System;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Model.Model.Configuration;
using Serilog;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class WindowPositionRepository : IWindowPositionRepository
{
    private readonly ISettings _settings;
    private ILogger _logger;

    /// <summary>
    /// The logger is created on first use and tagged with the runtime type, so subclasses log under
    /// their own type.
    /// </summary>
    protected ILogger Logger => _logger ??= Log.ForContext(GetType());

    public WindowPositionRepository(ISettings settings)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public WindowPositionInfo LoadPosition(string screensInfo, WindowPersistenceMode persistenceMode, string persistencePrefix, string windowPersistenceName)
    {
        // The None mode is tested before the arguments, so a null screensInfo or persistence name
        // is accepted when nothing is persisted.
        if (persistenceMode == WindowPersistenceMode.None)
        {
            return null;
        }
        if (screensInfo == null)
        {
            throw new ArgumentException("Argument cannot be null", nameof(screensInfo));
        }
        if (string.IsNullOrEmpty(windowPersistenceName))
        {
            throw new InvalidOperationException("WindowPersistenceName cannot be null or empty");
        }
        // Only key building and the lookup are guarded here, so the argument errors above still
        // throw.
        try
        {
            var key = GetPersistenceKey(screensInfo, persistencePrefix, windowPersistenceName);
            if (_settings.TryGetValue(key, out WindowPositionInfo config))
            {
                Logger.Debug("Found {Config} for {Key} with {PersistenceMode}", config, key, persistenceMode);
                return config;
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Cannot load window position configuration for {WindowPersistenceName}", windowPersistenceName);
        }
        // Null covers both a missing key and a failed read.
        return null;
    }

    public bool SavePosition(WindowPositionInfo config, string screensInfo, WindowPersistenceMode persistenceMode, string persistencePrefix, string windowPersistenceName)
    {
        // Unlike LoadPosition, a null config or screensInfo throws even in None mode, because
        // these are checked before the mode.
        if (config == null)
        {
            throw new ArgumentException("Argument cannot be null", nameof(config));
        }
        if (screensInfo == null)
        {
            throw new ArgumentException("Argument cannot be null", nameof(screensInfo));
        }
        if (persistenceMode == WindowPersistenceMode.None)
        {
            return false;
        }
        if (string.IsNullOrEmpty(windowPersistenceName))
        {
            throw new InvalidOperationException("WindowPersistenceName cannot be null or empty");
        }
        try
        {
            var key = GetPersistenceKey(screensInfo, persistencePrefix, windowPersistenceName);
            _settings.Set(key, config);
            Logger.Debug("Save {Config} for {Key}", config, key);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Cannot save window position configuration for {WindowPersistenceName}", windowPersistenceName);
            // False here means the settings write failed, while the earlier false means there was
            // nothing to save.
            return false;
        }
        return true;
    }

    private static string GetPersistenceKey(string screensInfo, string persistencePrefix, string windowPersistenceName)
    {
        // Prefix "P", screens "S" and name "W" give "P:[S]:W". A null prefix is rendered as empty,
        // giving ":[S]:W".
        return $"{persistencePrefix}:[{screensInfo}]:{windowPersistenceName}";
    }
}
