using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.ToolsAndFilters;

namespace TelvaRia.Core.Services;

public interface IContextLaunchService
{
    /// <summary>
    /// Reconstructs previously saved environment and passes it to the next module when needed
    /// </summary>
    Task OpenModuleAndSetContext(LaunchContext launchContext, CancellationToken cancellationToken = default);
}

public interface IContextLaunchServiceFactory
{
    /// <summary>
    /// The returned service is built around these three view models.
    /// </summary>
    IContextLaunchService GetService(INavigationBarViewModel navigationBarViewModel,
        IToolsAndFiltersViewModel toolsAndFiltersViewModel, IAdvancedTaggingMainViewModel advancedTaggingMainViewModel);
}
