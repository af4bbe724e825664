/*
 * Shared base for PDF print modals: it keeps the navigation args, enables Yes only for a non-blank
 * title, builds a suggested file name and hands both to the subclass's ExecuteSave.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using TelvaRia.Core.Utilities;
using TelvaRia.Core.ViewModels.Filters.Team;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Printing;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public abstract class PrintViewModelBase<TPdfArgs> : ModalViewModelBase<bool>,INavigationTargetAsync<TPdfArgs>
{
    private string _printTitle;
    private TPdfArgs _pdfArgs;

    public PrintViewModelBase(string header, ITeamFilterSelectionProvider teamSelectionProvider) : base(header)
    {
        TeamSelectionProvider = teamSelectionProvider;
    }

    protected ITeamFilterSelectionProvider TeamSelectionProvider { get; }

    public string PrintTitle
    {
        get => _printTitle;
        set => this.RaiseAndSetIfChanged(ref _printTitle, value);
    }

    /// <summary>
    /// Must run before Yes is pressed, because OnYes passes whatever args were stored here, or the
    /// type's default if none were.
    /// </summary>
    public virtual Task OnNavigatedTo(TPdfArgs pdfArgs)
    {
        _pdfArgs = pdfArgs;
        return Task.CompletedTask;
    }

    protected override IObservable<bool> CanExecuteYes()
    {
        return this.WhenAnyValue(vm => vm.PrintTitle)
            .Select(t => !string.IsNullOrWhiteSpace(t));
    }

    protected override async Task OnYes()
    {
        var fileName = GetFileNameSuggestion();
        await ExecuteSave(_pdfArgs, fileName);
        CloseModal();
    }

    protected abstract Task ExecuteSave(TPdfArgs args, string fileName);

    /// <summary>
    /// Strips invalid file-name characters from the title; for example season S1, league L, team T
    /// and title Report give S1_L_T_Report.pdf.
    /// </summary>
    private string GetFileNameSuggestion()
    {
        var validName = FilesHelper.RemoveInvalidFileNameChars(PrintTitle);
        var filterSelection = TeamSelectionProvider.GetFilterSelection();
        return $"{filterSelection.Season.Name}_{filterSelection.League.Name}_{filterSelection.Team.Name}_{validName}.pdf";
    }
}
