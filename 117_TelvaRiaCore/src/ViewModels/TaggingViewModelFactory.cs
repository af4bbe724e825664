using Splat;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Footer;
using TelvaRia.Core.ViewModels.Modals;

namespace TelvaRia.Core.ViewModels;

/// <summary>
/// Makes the parts of a tagging screen: the small per-set view models are made new, the shared ones
/// (navigation bar, footer, modals layer) come from the container.
/// </summary>
public class TaggingViewModelFactory : ITaggingViewModelFactory
{
    private readonly IReadonlyDependencyResolver _dependencyResolver;
    private readonly ITagReportsStateProvider _tagReportsStateProvider;

    public TaggingViewModelFactory(
        IReadonlyDependencyResolver dependencyResolver,
        ITagReportsStateProvider tagReportsStateProvider)
    {
        _dependencyResolver = dependencyResolver;
        _tagReportsStateProvider = tagReportsStateProvider;
    }

    public virtual TaggingSettingsViewModel GetSettingsViewModel() => new();

    public virtual IReportsSetOfflineFilterViewModel GetOfflineFilterViewModel(bool isFilterAvailable) =>
        isFilterAvailable ? new ReportsSetOfflineFilterViewModel() : new ReportsSetDisabledOfflineFilterViewModel();

    public virtual IReportsSetOptionsViewModel GetOptionsViewModel() => new ReportsSetOptionsViewModel();

    public virtual IReportsSetComparisonViewModel GetComparisonViewModel(bool isComparisonAvailable) =>
        isComparisonAvailable
            ? new ReportsSetComparisonViewModel(_tagReportsStateProvider)
            : new ReportsSetDisabledComparisonViewModel();

    public ModalsLayerViewModel GetModalsLayerViewModel() => GetFromContainer<ModalsLayerViewModel>();

    public INavigationBarViewModel GetNavigationBarViewModel() => GetFromContainer<INavigationBarViewModel>();

    public IFooterViewModel GetFooterViewModel() => GetFromContainer<IFooterViewModel>();

    private T GetFromContainer<T>() => (T)_dependencyResolver.GetService(typeof(T))!;
}

/// <summary>
/// The tagging factory of the games reports (its options include shot types).
/// </summary>
public interface ITaggingGamesViewModelFactory : ITaggingViewModelFactory
{
}
