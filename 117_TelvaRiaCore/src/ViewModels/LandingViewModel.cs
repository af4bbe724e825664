/*
 * A full-screen landing page that reads the support help URL once from configuration. Its command
 * opens that URL through the links navigator.
 */
using Pelberia.Common.ViewModels;
using TelvaRia.Core.Services;
using TelvaRia.Model.Services;
using Pelberia.Common;
using ReactiveUI;
using Reactive = System.Reactive.Unit;

namespace TelvaRia.Core.ViewModels;

public class LandingViewModel : RoutableViewModelBase, IFullScreenRoutableViewModel
{
    private readonly ILinksNavigator _linksNavigator;

    public LandingViewModel(IConfigurationProvider configurationProvider,
                            ILinksNavigator linksNavigator)
    {
        SupportUrl = configurationProvider.SupportHelpUrl;
        _linksNavigator = linksNavigator;

        OpenSupportUrlCommand = ReactiveCommand.Create(OpenSupportUrl);
    }

    public string SupportUrl { get; }
    public ReactiveCommand<Reactive, Reactive> OpenSupportUrlCommand { get; }

    /// <summary>
    /// Uses the URL captured at construction, so configuration changes after that are not picked
    /// up.
    /// </summary>
    private void OpenSupportUrl() => _linksNavigator.OpenLink(SupportUrl);
}
