/*
 * Builds ContextLaunchService instances bound to the caller's navigation bar, tools-and-filters
 * and advanced tagging view models. The remaining dependencies come from the Splat resolver.
 */
using Splat;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.ToolsAndFilters;
using TelvaRia.Model.Services;
using Pelberia.Common;

namespace TelvaRia.Core.Services;

public class ContextLaunchServiceFactory: IContextLaunchServiceFactory {
	private readonly IReadonlyDependencyResolver _dependencyResolver;

	public ContextLaunchServiceFactory(IReadonlyDependencyResolver dependencyResolver) {
		_dependencyResolver = dependencyResolver;
	}

	/// <summary>
	/// Each call resolves the dependencies again and returns a new service; nothing is cached.
	/// </summary>
	public IContextLaunchService GetService(INavigationBarViewModel navigationBarViewModel, IToolsAndFiltersViewModel toolsAndFiltersViewModel, IAdvancedTaggingMainViewModel advancedTaggingMainViewModel) {
		return new ContextLaunchService(
			_dependencyResolver.GetService<IDataProvider>(),
			_dependencyResolver.GetService<IGlobalProgressStateProvider>(),
			navigationBarViewModel,
			toolsAndFiltersViewModel,
			advancedTaggingMainViewModel,
			_dependencyResolver.GetService<ITagReportsStateProvider>(),
			_dependencyResolver.GetService<IMessageBoxService>(),
			_dependencyResolver.GetService<IGlobalProgressStateHolder>());
	}
}
