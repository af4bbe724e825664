/*
 * Read-only configuration: base addresses for the web client and heat map API, website and help
 * addresses, two URI schemes, and a clipboard-copy switch for data grids.
 */
namespace TelvaRia.Model.Services
{
    public interface IConfigurationProvider
    {
        string SynergyWebClientBaseAddress { get; }
        string HeatMapApiBaseAddress { get; }
        string SynergyWebsiteAddress { get; }
        string SynergyDesktopEditorUriScheme { get; }
        string AppUriScheme { get; }
        bool DataGridClipboardCopySupport { get; }
        string SupportHelpUrl { get; }
    }
}
