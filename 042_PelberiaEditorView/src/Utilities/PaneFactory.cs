/*
 * Turns panel view models into DockPane tabs. CreatePane forwards to CreateDockPane, which picks a
 * builder by the view model's runtime type and returns null for unknown types. List-style panels
 * are ordinary views placed inside a plain DockPane. Editing, asset, tagging, learning, message
 * and deleted-edit panes are DockPane subclasses built from the view model and the app action
 * service. Dependencies come from the static DependencyResolver when the factory is constructed,
 * so that resolver must be set up before the factory is created.
 */
using Avalonia;
using Avalonia.Controls;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.Panels;
using Pelberia.Editor.View.Views.Panels.Learning;
using Pelberia.Editor.View.Views.Panels.Messages;
using Pelberia.Editor.View.Views.Panels.Tagging;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Messaging;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Editor.View.Views.Panels.DeletedEdits;
using Pelberia.Editor.View.Views.Panels.Sacs;
using EditPane = Pelberia.Editor.View.Panels.DynamicPaneView;

namespace Pelberia.Editor.View.Utilities;

internal class PaneFactory : IPaneFactory
{
	private readonly IDispatcher _dispatcher;
	private readonly IAppActionService _appActionService;
	private readonly ActivePanelManager _activePanelManager;
	private readonly IDependencyInjectionContainer _container;

	/// <summary>
	/// Each service is resolved once here and reused for every pane this factory creates.
	/// </summary>
	public PaneFactory()
	{
		_dispatcher = DependencyResolver.Get<IDispatcher>();
		_appActionService = DependencyResolver.Get<IAppActionService>();
		_activePanelManager = DependencyResolver.Get<ActivePanelManager>();
		_container = DependencyResolver.Get<IDependencyInjectionContainer>();
	}

	public TabItem CreatePane(PanelBaseViewModel viewModel)
	{
		return CreateDockPane(viewModel);
	}

	internal DockPane CreateDockPane(PanelBaseViewModel viewModel)
	{
        // Switch arms are tested top to bottom and the first match wins. If one of these view
        // model types derives from another, the derived type's arm must stay above its base.
        // Callers must handle the null returned for any other type.
        return viewModel switch
        {
            CustomerEditsPanelViewModel customerEditsViewModel => CreateCustomEditsPane(customerEditsViewModel),
            SourceEditsPanelViewModel sourceEditsViewModel => CreateSourceEditsPane(sourceEditsViewModel),
            VideoAssetsPanelViewModel videoAssetsViewModel => CreateVideoAssetsPane(videoAssetsViewModel),
            SacsGamesPanelViewModel sacsGamesViewModel => CreateSacsGamesPane(sacsGamesViewModel),
            TaggingTemplatesPanelViewModel taggingTemplatesViewModel => CreateTaggingTemplatesPane(taggingTemplatesViewModel),
            DynamicPaneViewModel editViewModel => CreateEditPane(editViewModel),
            VideoAssetPaneViewModel videoAssetViewModel => CreateVideoAssetPane(videoAssetViewModel),
            TaggingTemplateViewModel taggingTemplateViewModel => CreateTaggingTemplatePane(taggingTemplateViewModel),
            LearningPaneViewModel learningPaneViewModel => CreateLearningPane(learningPaneViewModel),
            MessagesPaneViewModel messagesPaneViewModel => CreateMessagesPane(messagesPaneViewModel),
            DeletedEditsPaneViewModel deletedEditsViewModel => CreateDeletedEditsPane(deletedEditsViewModel),
            _ => null
        };
	}

	/// <summary>
	/// The view receives the view model directly. The pane's DataContext is bound to the view's
	/// rather than assigned, so both share one view model, and a later change to the view's
	/// DataContext reaches the pane as well.
	/// </summary>
	private DockPane CreateCustomEditsPane(CustomerEditsPanelViewModel viewModel)
	{
		CustomerEditsPanel view = new CustomerEditsPanel
		{
			DataContext = viewModel
		};
		return new DockPane
		{
			[!StyledElement.DataContextProperty] = view[!StyledElement.DataContextProperty],
			Content = view
		};
	}

	private DockPane CreateSourceEditsPane(SourceEditsPanelViewModel viewModel)
	{
		SourceEditsPanel view = new SourceEditsPanel
		{
			DataContext = viewModel
		};
		return new DockPane
		{
			[!StyledElement.DataContextProperty] = view[!StyledElement.DataContextProperty],
			Content = view
		};
	}

	private DockPane CreateVideoAssetsPane(VideoAssetsPanelViewModel viewModel)
	{
		VideoAssetsPanel view = new VideoAssetsPanel
		{
			DataContext = viewModel
		};
		return new DockPane
		{
			[!StyledElement.DataContextProperty] = view[!StyledElement.DataContextProperty],
			Content = view
		};
	}

	private DockPane CreateSacsGamesPane(SacsGamesPanelViewModel viewModel)
	{
		SacsGamesPanel view = new SacsGamesPanel
		{
			DataContext = viewModel
		};
		return new DockPane
		{
			[!StyledElement.DataContextProperty] = view[!StyledElement.DataContextProperty],
			Content = view
		};
	}

	private DockPane CreateTaggingTemplatesPane(TaggingTemplatesPanelViewModel viewModel)
	{
		TaggingTemplatesPanel view = new TaggingTemplatesPanel
		{
			DataContext = viewModel
		};
		return new DockPane
		{
			[!StyledElement.DataContextProperty] = view[!StyledElement.DataContextProperty],
			Content = view
		};
	}

	/// <summary>
	/// This pane takes the view model and the action service in its constructor, so no DataContext is set here.
	/// </summary>
	private DockPane CreateEditPane(DynamicPaneViewModel viewModel)
	{
		return new EditPane(viewModel, _appActionService);
	}

	private DockPane CreateVideoAssetPane(VideoAssetPaneViewModel viewModel)
	{
		// The pane gets the view model through its constructor, and it is also set as DataContext
		// so that bindings on the pane resolve against it.
		return new VideoAssetPane(viewModel, _appActionService)
        {
            DataContext = viewModel
        };
	}

	private DockPane CreateLearningPane(LearningPaneViewModel viewModel)
	{
		return new LearningPane(viewModel, _appActionService)
		{
			DataContext = viewModel
		};
	}

	private DockPane CreateTaggingTemplatePane(TaggingTemplateViewModel viewModel)
	{
		return new TaggingPane(viewModel, _appActionService)
        {
            DataContext = viewModel
        };
	}

	private DockPane CreateMessagesPane(MessagesPaneViewModel viewModel)
	{
		return new MessagesPane(viewModel, _appActionService)
        {
            DataContext = viewModel
        };
	}

	private DockPane CreateDeletedEditsPane(DeletedEditsPaneViewModel viewModel)
	{
		return new DeletedEditsPane(viewModel, _appActionService)
        {
            DataContext = viewModel
        };
	}
}
