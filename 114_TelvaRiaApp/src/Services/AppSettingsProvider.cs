using System;
using System.IO;
using Newtonsoft.Json;
using Serilog;
using TelvaRia.Model.Services;

namespace TelvaRia.App.Services;

/// <summary>
/// Keeps the application settings in a JSON file in the user's application data folder. The file is
/// read once (the start reads it before Avalonia is set up); SaveSettings writes it back.
/// </summary>
public class AppSettingsProvider : IAppSettingsProvider
{
    private static readonly Lazy<AppSettingsProvider> _current = new(() => new AppSettingsProvider());

    private readonly string _filePath;

    public AppSettingsProvider()
        : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelvaRia", "settings.json"))
    {
    }

    public AppSettingsProvider(string filePath)
    {
        _filePath = filePath;
        Settings = Load();
    }

    public static AppSettingsProvider Current => _current.Value;

    public AppSettings Settings { get; }

    public void SaveSettings()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        File.WriteAllText(_filePath, JsonConvert.SerializeObject(Settings, Formatting.Indented));
    }

    private AppSettings Load()
    {
        try
        {
            if (File.Exists(_filePath))
            {
                return JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(_filePath)) ?? new AppSettings();
            }
        }
        catch (Exception e) when (e is IOException or JsonException or UnauthorizedAccessException)
        {
            // An unreadable file falls back to the defaults rather than stopping the start.
            Log.Warning(e, "Application settings could not be read; defaults are used.");
        }

        return new AppSettings();
    }
}
