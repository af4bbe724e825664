/*
 * Stores named text files under the local application data folder, in a subfolder per application
 * and environment, such as LocalAppData/appName/production when no environment is given. The
 * constructor creates both folders up front, and every later call combines the file name with that
 * fixed folder. Saves and loads retry failures after delays of 0.1, 0.2 and 0.5 seconds. A failed
 * save returns false, while a failed load throws. Exists logs any error as a warning, and Delete
 * does so for IOException.
 */
using Polly;
using Serilog;
using System;
using System.IO;
using System.Linq;

namespace Pelberia.Data.Storage;

public class LocalAppDataStorageManager :  IStorageManager
{
    /// <summary>
    /// The logger is created on first use and cached in a static field that all instances share.
    /// </summary>
    private static Serilog.ILogger _logger;

    private static Serilog.ILogger Logger => _logger
        ??= Log.ForContext<LocalAppDataStorageManager>();

    private readonly string _appName;
    private readonly string _environmentName;
    private readonly string _localAppDataFolder;

    private readonly string _folder;

    public LocalAppDataStorageManager(
        string appName,
        string environmentName
    )
    {
        try
        {
            if (string.IsNullOrWhiteSpace(environmentName))
            {
                environmentName = "production";
            }

            _appName = appName;
            _environmentName = environmentName;
            // DoNotVerify returns the path even when the folder does not exist yet;
            // EnsureCreateFolder then creates whatever is missing.
            _localAppDataFolder =
                Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData,
                    Environment.SpecialFolderOption.DoNotVerify
                );

            _folder = EnsureCreateFolder();
        }catch (Exception e)
        {
            Logger.Fatal(e, "Cannot create instance of LocalAppDataStorageManager");
            throw;
        }
    }

    private string EnsureCreateFolder()
    {
        var appFolder = Path.Combine(_localAppDataFolder, _appName);
        if (!Directory.Exists(appFolder))
        {
            _ = Directory.CreateDirectory(appFolder);
        }

        var folder = Path.Combine(_localAppDataFolder, _appName, _environmentName);
        if (!Directory.Exists(folder))
        {
            _ = Directory.CreateDirectory(folder);
        }

        // This final check makes the constructor fail with the folder path in the message if the
        // folder is still not there.
        if (!Directory.Exists(folder))
        {
            throw new InvalidOperationException("Folder does not exist " + folder);
        }

        return folder;
    }

    private string GetPathForEnvironment(string fileName)
    {
        return Path.Combine(_folder, fileName);
    }

    public bool SaveData(string fileName, string data)
    {
        var path = GetPathForEnvironment(fileName);

        // These are three retries after the first attempt, so there are at most four attempts with
        // about 0.8 seconds of waiting in total.
        var retryTimes = new[] { 0.1, 0.2, 0.5 }.Select(TimeSpan.FromSeconds);

        var policy = Policy
            .Handle<Exception>()
            .WaitAndRetry(retryTimes);

        // ExecuteAndCapture keeps the last exception in the result instead of throwing it, so the
        // outcome is checked below.
        var result = policy.ExecuteAndCapture(() =>
        {
            // FileMode.Create truncates an existing file, so each save replaces the whole content.
            using var fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);

            using (var writer = new StreamWriter(fileStream))
            {
                writer.Write(data);
                writer.Flush();
            }

            return true;
        });

        if (result.Outcome == OutcomeType.Successful)
        {
            return result.Result;
        }

        // Once the last retry has failed, the error is logged with the path and false is returned
        // instead of throwing.
        Logger.Error(result.FinalException, "Failed to write to storage - {File}", path);
        return false;
    }

    public string LoadData(string fileName)
    {
        var path = GetPathForEnvironment(fileName);

        var retryTimes = new[] { 0.1, 0.2, 0.5 }.Select(TimeSpan.FromSeconds);

        var policy = Policy
            .Handle<Exception>()
            .WaitAndRetry(retryTimes);

        var result = policy.ExecuteAndCapture(() =>
        {
            // FileMode.Open throws when the file is missing, so a missing file is also tried four
            // times before the load fails.
            using var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);

            using var reader = new StreamReader(fileStream);
            return reader.ReadToEnd();
        });

        if (result.Outcome == OutcomeType.Successful)
        {
            return result.Result;
        }

        Logger.Error(result.FinalException, "Failed to read from storage - {File}", path);
        // Unlike SaveData, a failed read throws, wrapping the last captured exception.
        throw new Exception("Failed to read from storage", result.FinalException);
    }

    public bool Exists(string fileName)
    {
        var path = GetPathForEnvironment(fileName);

        try
        {
            // Any exception from File.Exists is logged as a warning, and the file is then reported
            // as absent.
            return File.Exists(path);
        }
        catch (Exception e)
        {
            Logger.Warning(e, "Failed to use storage - {File}", path);
        }

        return false;
    }

    public void Delete(string fileName)
    {
        var path = GetPathForEnvironment(fileName);
        try
        {
            // Only IOException is caught here, so other exceptions, such as
            // UnauthorizedAccessException, reach the caller.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (IOException e)
        {
            Logger.Warning(e, "Failed to use storage - {File}", path);
        }
    }
}
