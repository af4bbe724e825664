/*
 * Reads and saves HeatMapSettings as a whole object.
 */
namespace TelvaRia.Model.Services;

using TelvaRia.Model.HeatMap;

public interface IHeatMapSettingsProvider
{
    HeatMapSettings GetSettings();
    void SaveSettings(HeatMapSettings settings);
}
