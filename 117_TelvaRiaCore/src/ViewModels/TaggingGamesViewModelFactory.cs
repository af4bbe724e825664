/*
 * Tagging view model factory for games. It differs from its base only in the options view model: a
 * new games options instance, which includes ShotTypes, is returned on each call.
 */
using Splat;
using TelvaRia.Core.StateProviders;

namespace TelvaRia.Core.ViewModels;

public class TaggingGamesViewModelFactory : TaggingViewModelFactory, ITaggingGamesViewModelFactory
{
    public TaggingGamesViewModelFactory(
        IReadonlyDependencyResolver dependencyResolver,
        ITagReportsStateProvider tagReportsStateProvider)
        : base(dependencyResolver, tagReportsStateProvider)
    {}

    public override IReportsSetOptionsViewModel GetOptionsViewModel()
    {
        return new ReportsSetGamesOptionsViewModel();
    }
}
