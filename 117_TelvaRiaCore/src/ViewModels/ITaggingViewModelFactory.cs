/*
 * Creates the tagging screen's view models: settings, modals, navigation bar, footer and options.
 * The availability of the offline filter and the comparison view models is passed in when they are
 * created.
 */
using TelvaRia.Core.ViewModels.Footer;
using TelvaRia.Core.ViewModels.Modals;

namespace TelvaRia.Core.ViewModels;

public interface ITaggingViewModelFactory
{
    TaggingSettingsViewModel GetSettingsViewModel();
    IReportsSetOfflineFilterViewModel GetOfflineFilterViewModel(bool isFilterAvailable);
    IReportsSetOptionsViewModel GetOptionsViewModel();
    IReportsSetComparisonViewModel GetComparisonViewModel(bool isComparisonAvailable);
    ModalsLayerViewModel GetModalsLayerViewModel();
    INavigationBarViewModel GetNavigationBarViewModel();
    IFooterViewModel GetFooterViewModel();
}
