using System.Windows.Input;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// Base of the multi-game and multi-practice filter summaries, over the chart the screen edits (its EditedChart, sent by
/// the chart's Edit Display): the chart's name, link and summary to edit, its filter criteria, and Update and Cancel,
/// which close the summary through the screen's state provider.
/// </summary>
public abstract class FilterSummaryViewModel : ViewModelBase<ZoneSprayChart>
{
    private string _name = string.Empty;
    private string _linkUrl = string.Empty;
    private string _summary = string.Empty;

    protected FilterSummaryViewModel(IMultiEntityStateProvider stateProvider, IApplicationStateProvider appState)
    {
        StateProvider = stateProvider ?? throw new ArgumentNullException(nameof(stateProvider));
        AppState = appState ?? throw new ArgumentNullException(nameof(appState));
        SaveCommand = ReactiveCommandFactory.Create(Save);
        CancelCommand = ReactiveCommandFactory.Create(() => StateProvider.CloseFilterSummary.Send(Model));
    }

    protected IMultiEntityStateProvider StateProvider { get; }

    protected IApplicationStateProvider AppState { get; }

    public string Name
    {
        get => _name;
        set => this.RaiseAndSetIfChanged(ref _name, value);
    }

    public string LinkUrl
    {
        get => _linkUrl;
        set
        {
            this.RaiseAndSetIfChanged(ref _linkUrl, value);
            this.RaisePropertyChanged(nameof(IsUrlValidationErrorTextVisible));
        }
    }

    public string Summary
    {
        get => _summary;
        set => this.RaiseAndSetIfChanged(ref _summary, value);
    }

    public string? Language => Model?.Language;

    public string FilterCriteria => Model?.DataFilter?.GetPdfFilterSummary() ?? string.Empty;

    /// <summary>A link is given that is not a web address (the chart's link opens in the browser).</summary>
    public bool IsUrlValidationErrorTextVisible => !string.IsNullOrWhiteSpace(LinkUrl)
        && !(Uri.TryCreate(LinkUrl.Trim(), UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps));

    public ICommand SaveCommand { get; }

    public ICommand CancelCommand { get; }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        Name = Model?.Name ?? string.Empty;
        LinkUrl = Model?.LinkUrl ?? string.Empty;
        Summary = Model?.Summary ?? string.Empty;
        this.RaisePropertyChanged(nameof(Language));
        this.RaisePropertyChanged(nameof(FilterCriteria));
    }

    /// <summary>Gives the chart the edited name, link and summary, and closes the summary.</summary>
    private void Save()
    {
        if (Model is null)
        {
            return;
        }

        if (!string.IsNullOrWhiteSpace(Name))
        {
            Model.Rename(Name.Trim(), false);
        }
        Model.LinkUrl = LinkUrl.Trim();
        Model.Summary = Summary;
        StateProvider.CloseFilterSummary.Send(Model);
    }
}
