using System.Configuration;
using System.Runtime.CompilerServices;
using Pelberia.Baseball.DataBuilders;
using TelvaRia.Model.Services;

namespace TelvaRia.App.Services;

/// <summary>
/// The program's addresses and URI schemes: each is read from the app settings of the program's
/// configuration file under its own name, else the default here applies. The web client address
/// holds a {0} that each service fills with its own host name.
/// </summary>
public class ConfigurationProvider : IConfigurationProvider
{
    public string SynergyWebClientBaseAddress => Get(DbConstants.Environments.Green);

    public string HeatMapApiBaseAddress => Get(string.Format(SynergyWebClientBaseAddress, "heatmap"));

    public string SynergyWebsiteAddress => Get("https://www.sylaro.com");

    public string SynergyDesktopEditorUriScheme => Get("daltato-editor");

    public string AppUriScheme => Get("telvaria");

    public bool DataGridClipboardCopySupport => bool.Parse(Get(bool.TrueString));

    public string SupportHelpUrl => Get(SynergyWebsiteAddress + "/support");

    private static string Get(string defaultValue, [CallerMemberName] string key = null) =>
        ConfigurationManager.AppSettings[key] ?? defaultValue;
}
