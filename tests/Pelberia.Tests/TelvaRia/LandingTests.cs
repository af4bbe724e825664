/*
 * Checks that running the landing view model's support command sends the configured help address
 * to the link navigator exactly once. Two small hand-written fakes stand in for the configuration
 * and the navigator.
 */
using System.Reactive.Linq;
using TelvaRia.Core.Services;
using TelvaRia.Core.ViewModels;
using TelvaRia.Model.Services;

namespace Pelberia.Tests.TelvaRia;

// The landing page's help link opens the support address the program is configured with.
public class LandingTests
{
    /// <summary>
    /// Only SupportHelpUrl matters to the assertion. The other members return fixed values so that
    /// the interface is complete.
    /// </summary>
    private sealed class Configuration : IConfigurationProvider
    {
        public string SynergyWebClientBaseAddress => "";
        public string HeatMapApiBaseAddress => "";
        public string SynergyWebsiteAddress => "";
        public string SynergyDesktopEditorUriScheme => "";
        public string AppUriScheme => "";
        public bool DataGridClipboardCopySupport => false;
        public string SupportHelpUrl => "https://support.example/help";
    }

    private sealed class Links : ILinksNavigator
    {
        /// <summary>
        /// Both open methods add to this one list in call order, so a second open by either method
        /// would make the list two long and fail the check.
        /// </summary>
        public List<string> Opened { get; } = new();
        public bool OpenLocalLink(string url) { Opened.Add(url); return true; }
        public bool OpenLink(string url) { Opened.Add(url); return true; }
    }

    [Fact]
    public async Task SupportLinkOpensTheConfiguredHelpAddress()
    {
        var links = new Links();
        var landing = new LandingViewModel(new Configuration(), links);

        // Awaiting the observable that Execute returns lets the command finish before the list is
        // read.
        await landing.OpenSupportUrlCommand.Execute();

        Assert.Equal(new[] { "https://support.example/help" }, links.Opened);
    }
}
