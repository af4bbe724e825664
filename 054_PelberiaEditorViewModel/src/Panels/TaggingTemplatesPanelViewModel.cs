using System.Windows.Input;
using DynamicData;
using ReactiveUI;
using Pelberia.Controls;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Events;
using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Services.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// The panel listing the user's tagging templates, a row per template of the repository; the
/// team's templates load when the edits lists do (after sign-in, View > Refresh).
/// </summary>
public class TaggingTemplatesPanelViewModel : PanelBaseViewModel<TaggingTemplateRowViewModel>
{
    public TaggingTemplatesPanelViewModel(PanelPlacement placement, AppBroker appBroker, InfrastructureBroker infrastructureBroker,
        ITaggingTemplateRepository taggingTemplateRepository, TaggingViewModel tagging, IOpenTaggingPaneService openTaggingPaneService)
        : base(placement, appBroker, infrastructureBroker)
    {
        Header.Title = "Tagging Templates";
        taggingTemplateRepository.Connect()
            .RemoveKey()
            .PopulateInto(ItemsSourceList)
            .DisposeWith(Disposables);
        EventManager.GetEvent<RefreshEditsEvent>()
            .SubscribeAsync(async _ =>
            {
                IsLoading = true;
                await tagging.LoadTemplatesAsync();
                IsLoading = false;
            }, ThreadOption.UIThread, filter: args => args.EditType is null)
            .DisposeWith(Disposables);
        OpenSelectedTemplateInEditor = ReactiveCommand.Create(() =>
        {
            if (SelectedTemplateTableRow is { } row)
            {
                tagging.FocusOrOpenTemplate(row.DocumentRef);
            }
        });
        AddNewEntryCommand = ReactiveCommand.Create(() => openTaggingPaneService.OpenTaggingPane(
            new OpenTaggingParameters(OpenTaggingPaneEventArgs.ExecuteWhenOpenedEnum.CreateNew, null)));
        DeleteEntryCommand = ReactiveCommand.CreateFromTask(() => tagging.DeleteTemplatesAsync(SelectedItems.ToList()),
            this.WhenAnyValue(x => x.SelectedItems.Count, count => count > 0));
    }

    /// <summary>
    /// The tool bar's add button: a new template in a tagging pane, as File > New > Tagging template.
    /// </summary>
    public ICommand AddNewEntryCommand { get; }

    /// <summary>
    /// The tool bar's trash button: the picked templates are deleted once confirmed.
    /// </summary>
    public ICommand DeleteEntryCommand { get; }

    /// <summary>
    /// The grid's current row, which a double click or Enter opens in a tagging pane.
    /// </summary>
    public TaggingTemplateRowViewModel? SelectedTemplateTableRow
    {
        get => _selectedTemplateTableRow;
        set => this.RaiseAndSetIfChanged(ref _selectedTemplateTableRow, value);
    }

    private TaggingTemplateRowViewModel? _selectedTemplateTableRow;

    public ICommand OpenSelectedTemplateInEditor { get; }

    /// <summary>
    /// The rows the panel's grid shows.
    /// </summary>
    public ListProxy<TaggingTemplateRowViewModel> DisplayedRowsView => ItemsProxy;

    protected override void OnSelectedItemsChanged()
    {
    }
}
