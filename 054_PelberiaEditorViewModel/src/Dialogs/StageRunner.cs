/*
 * Shows a progress dialog, then runs the stages in order on a thread-pool thread. Each stage's
 * percent and message are reported before its action runs, with a StageDelay pause after it. Any
 * exception stops the run and reports FailedMessage as a failure, including one thrown for a stage
 * type other than SyncStage. Otherwise CompleteMessage is reported after the last stage.
 */
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Dialogs;

public abstract record Stage(int Percent, string Message);
public record SyncStage(int Percent, string Message, System.Action DoAction) : Stage(Percent, Message);

public class StageRunner(IDialogService dialogService, Func<ProgressDialogViewModel> progressDialogFactory)
{
    private readonly IDialogService _dialogService = dialogService;
    private readonly Func<ProgressDialogViewModel> _progressDialogFactory = progressDialogFactory;
    
    public required Stage[] Stages { get; init; }
    
    public required string Title { get; init; }
    
    public required string OpenFolderPath { get; init; }
    
    public required string CompleteMessage { get; init; }
    
    public required string FailedMessage { get; init; }
    
    public required TimeSpan StageDelay { get; init; }

    public async Task Run()
    {
        var progressViewModel = _progressDialogFactory();
        progressViewModel.Title = Title;
        progressViewModel.OpenFolderPath = OpenFolderPath;
        _dialogService.NavigateTo(progressViewModel, false);

        // Task.Run keeps the synchronous stage actions off the calling thread, and the dialog view
        // model moves each report back to its dispatcher.
        await Task.Run(async () =>
        {
            try
            {
                foreach (var stage in Stages)
                {
                    progressViewModel.ReportStage(stage.Percent, stage.Message);
                    
                    if (stage is SyncStage syncStage)
                    {
                        syncStage.DoAction();
                    }
                    else
                    {
                        // SyncStage is the only handled subtype; any other stage is turned into a
                        // failure by the catch below.
                        throw new NotImplementedException($"Unhandled {stage} type: {stage.GetType().Name}");
                    }
                
                    await Task.Delay(StageDelay);
                }
            
                progressViewModel.ReportComplete(CompleteMessage);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error during stage execution");
                progressViewModel.ReportComplete(FailedMessage, success: false);
            }
        });
    }
}
