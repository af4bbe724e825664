using System.Windows.Input;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Common;
using Master = Pelberia.Baseball.Resources.Core.Master;
using SaveAsReportData = Pelberia.Baseball.Core.ViewModels.MultiGame.ZoneSprayChartsViewModelBase.SaveAsReportData;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// Base of the multi-game and multi-practice save-report dialogs, over the report the screen asks
/// to save (its EditedReport): the name to save it under, its charts' filter criteria, and Save as
/// new, Replace (where a saved report of another id has that name) and Cancel, answered through the
/// screen's state provider.
/// </summary>
public abstract class SaveReportDialogViewModel : ViewModelBase<SaveAsReportData>
{
    private string _name = string.Empty;

    protected SaveReportDialogViewModel(IMultiEntityStateProvider stateProvider, IApplicationStateProvider appState)
    {
        StateProvider = stateProvider ?? throw new ArgumentNullException(nameof(stateProvider));
        AppState = appState ?? throw new ArgumentNullException(nameof(appState));
        SaveCommand = ReactiveCommandFactory.Create(() => Save(null));
        ReplaceCommand = ReactiveCommandFactory.Create(() => Save(Existing?.Id));
        CancelCommand = ReactiveCommandFactory.Create(() => StateProvider.CancelRenameReport.Send(Model?.Report));
    }

    protected IMultiEntityStateProvider StateProvider { get; }

    protected IApplicationStateProvider AppState { get; }

    public string Name
    {
        get => _name;
        set
        {
            this.RaiseAndSetIfChanged(ref _name, value);
            this.RaisePropertyChanged(nameof(IsOverwrite));
            this.RaisePropertyChanged(nameof(SaveOrOverwrite));
        }
    }

    public string FilterCriteria => Model is null ? string.Empty
        : string.Join(Environment.NewLine, Model.Report.Charts.Select(c => c.DataFilter?.GetPdfFilterSummary()).Where(s => !string.IsNullOrEmpty(s)));

    /// <summary>Always offered: the report is stored as a new one under the name.</summary>
    public bool IsSaveAs => Model is not null;

    /// <summary>A saved report of another id already has the name.</summary>
    public bool IsOverwrite => Existing is not null;

    public string SaveOrOverwrite => IsOverwrite ? string.Format(Master.ReportExists, Name) : Master.SaveReportAs;

    public ICommand SaveCommand { get; }

    public ICommand ReplaceCommand { get; }

    public ICommand CancelCommand { get; }

    private SaveAsReportData.ReportInfo? Existing =>
        Model?.ExistingReports.FirstOrDefault(r => r.Name == Name && r.Id != Model.Report.Id);

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        Name = Model?.Report.Name ?? string.Empty;
        this.RaisePropertyChanged(nameof(FilterCriteria));
        this.RaisePropertyChanged(nameof(IsSaveAs));
    }

    /// <summary>Names the report and hands it to its tab to save, under the given id (null: a new report).</summary>
    private void Save(string? id)
    {
        if (Model is null || string.IsNullOrWhiteSpace(Name))
        {
            return;
        }

        var report = Model.Report;
        report.Rename(Name.Trim(), false);
        report.Id = id;
        StateProvider.UpdateRequestToSaveReport.Send(report);
    }
}
