using System.IO;
using Newtonsoft.Json;
using Serilog;
using TelvaRia.Model.HeatMap;
using TelvaRia.Model.Services;

namespace TelvaRia.App.Services;

/// <summary>
/// Keeps the multi-game heat map's view choices in a JSON file beside the application settings;
/// a missing or unreadable file gives the defaults.
/// </summary>
public class HeatMapSettingsProvider : IHeatMapSettingsProvider
{
    private readonly string _filePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelvaRia", "heatmap.json");

    public HeatMapSettings GetSettings()
    {
        try
        {
            if (File.Exists(_filePath))
            {
                return JsonConvert.DeserializeObject<HeatMapSettings>(File.ReadAllText(_filePath)) ?? new HeatMapSettings();
            }
        }
        catch (Exception e) when (e is IOException or JsonException or UnauthorizedAccessException)
        {
            Log.Warning(e, "Heat map settings could not be read; defaults are used.");
        }

        return new HeatMapSettings();
    }

    public void SaveSettings(HeatMapSettings settings)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        File.WriteAllText(_filePath, JsonConvert.SerializeObject(settings, Formatting.Indented));
    }
}
