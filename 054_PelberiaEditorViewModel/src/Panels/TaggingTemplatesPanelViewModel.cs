using DynamicData;
using Pelberia.Editor.Model.Events;
using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Services.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// The panel listing the user's tagging templates, a row per template of the repository.
/// </summary>
public class TaggingTemplatesPanelViewModel : PanelBaseViewModel<TaggingTemplateRowViewModel>
{
    public TaggingTemplatesPanelViewModel(PanelPlacement placement, AppBroker appBroker, InfrastructureBroker infrastructureBroker,
        ITaggingTemplateRepository taggingTemplateRepository)
        : base(placement, appBroker, infrastructureBroker)
    {
        Header.Title = "Tagging Templates";
        taggingTemplateRepository.Connect()
            .RemoveKey()
            .PopulateInto(ItemsSourceList)
            .DisposeWith(Disposables);
    }

    protected override void OnSelectedItemsChanged()
    {
    }
}
