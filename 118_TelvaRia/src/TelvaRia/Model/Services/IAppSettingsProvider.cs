/*
 * Exposes AppSettings and a parameterless SaveSettings call.
 */
namespace TelvaRia.Model.Services
{
    public interface IAppSettingsProvider
    {
        AppSettings Settings { get; }

        void SaveSettings();
    }
}
